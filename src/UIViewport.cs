using UnityEngine;

/// <summary>
/// This script will resize the camera's viewport such that it will show exactly what the UITexture is showing.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera"), RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour
{ 
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	
	Camera mCam;
	
	/// <summary>
	/// Cache the used components.
	/// </summary>
	
	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}
	
	/// <summary>
	/// Adjust the viewport rectangle after the camera has rendered everything.
	/// </summary>
	
	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			// Only topLeft's active state decides whether this camera renders.
			if (topLeft.gameObject.activeInHierarchy)
			{
				Vector3 v1 = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 v2 = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
				// Screen y grows upward, so the bottom edge comes from bottomRight; e.g. v1
				// (100,600), v2 (500,200) on 1000x800 gives rect (0.1, 0.25, 0.4, 0.5).
				Rect rect = new Rect(v1.x / Screen.width, v2.y / Screen.height, (v2.x - v1.x) / Screen.width, (v1.y - v2.y) / Screen.height);
				// Orthographic size follows viewport height, so with fullSize 1 a half-height
				// viewport gets size 0.5.
				float size = fullSize * rect.height;
			
				if (rect != mCam.rect) mCam.rect = rect;
				if (mCam.orthographicSize != size) mCam.orthographicSize = size;
				mCam.enabled = true;
			}
			else
			{
				mCam.enabled = false;
			}
		}
	}
}
