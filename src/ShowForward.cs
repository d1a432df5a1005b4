using UnityEngine;

/// <summary>
/// Runs in edit mode too, so Forward mirrors the transform's facing in the inspector without
/// entering play mode.
/// </summary>
[ExecuteInEditMode]
public class ShowForward : MonoBehaviour {
	public Vector3 Forward;

	// Update is called once per frame
	void Update () {
		this.Forward = this.transform.forward;
	}
}
