/*
 * Finds the transform holding a GameObject's mesh: the MeshContainer of a TransformComponent in
 * its hierarchy if there is one, otherwise the first child Renderer's transform.
 */
using UnityEngine;

namespace Winter
{
    public class TransformComponent : MonoBehaviour
    {
        public Transform MeshContainer;
        public static Transform GetMeshContainer(GameObject go)
        {
            TransformComponent comp = go.GetComponentInChildren<TransformComponent>();
            if (comp != null)
            {
                return comp.MeshContainer;
            }
            else
            {
                return go.GetComponentInChildren<Renderer>().transform;
            }
        }
    }

}
