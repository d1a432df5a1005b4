using UnityEngine;
using COW;

namespace Winter
{
	/// <summary>
	/// Controls whether to enable _CameraDepthTexture rendering based on water renderer frustum and the data in config. 
	/// </summary>
	public class EnableDepth : MonoBehaviour
	{
		public Renderer WaterRenderer;

        protected Camera mCam;

        // Use this for initialization
        void Start()
		{
            // The camera is expected to sit on the same GameObject as this script.
            mCam = GetComponent<Camera>();

            // Disable the script if water is not enabled in config or water renderer is not set
            if (WaterRenderer == null || GameFacade.GetGameConfig() == null || !GameFacade.GetGameConfig().EnableWater)
                enabled = false;
		}

		// Update is called once per frame
		void Update()
		{
            // Turning the script off in Start stops Update, so from here on WaterRenderer is known
            // to be set.
            Plane[] frustumPlanes = QuadtreeManager.GetFrustumPlanes();
            if (frustumPlanes == null) // not available in editor mode
            {
                frustumPlanes = GeometryUtility.CalculateFrustumPlanes(mCam);
            }


            //Check if the water is in the frustum of camera
            EIntersection intersect = QuadtreeManager.FrustumAABBIntersect(frustumPlanes, WaterRenderer.bounds);
            //If water is not in the frustum of camera, disable depthTexture
            if (intersect == EIntersection.EOutside)
            {
                // A depth texture is rendered only while the water bounds touch the frustum. A
                // partial intersection counts as visible.
                mCam.depthTextureMode = DepthTextureMode.None;
            }
            else
            {
                mCam.depthTextureMode = DepthTextureMode.Depth;
            }
        }
	}
}
