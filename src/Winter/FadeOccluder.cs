/*
 * Swaps a mesh's material to a fade material and back, and when the parent entity is a tree it
 * also switches a fading flag on that tree's Field holder. Start caches the renderer under MeshTF
 * and its original material. FadeOut applies FadeMaterial and FadeIn restores the cached one.
 * Parent has to be set by other code for the Field flag to change.
 */
using UnityEngine;

namespace Winter
{
	/// <summary>
	/// Material switcher for fade effect.
	/// </summary>
    public class FadeOccluder : MonoBehaviour
    {
        public Transform MeshTF = null;
        public Material FadeMaterial = null;

        protected Renderer mRenderer = null;
        protected Material mOldMaterial = null;
        protected InteractEntity mParent = null;

		public InteractEntity Parent
		{
			get
			{ 
				return mParent;
			}
			set
			{
				mParent = value;
			}
		}

        // Use this for initialization
        void Start()
        {
            if (MeshTF != null)
            {
                mRenderer = MeshTF.GetComponent<Renderer>();
                // The shared material is cached rather than .material, because reading .material
                // would first create a per-renderer copy instead of the asset FadeIn should
                // restore.
                mOldMaterial = mRenderer.sharedMaterial;
            }
        }

        public void FadeOut()
        {
            if (FadeMaterial != null && mRenderer != null)
            {
                mRenderer.material = FadeMaterial;
            }

            // Only tree parents pass fading on, and their EntityHolder is cast to Field.
            if (mParent != null && mParent.GetInteractEntityType() == EInteractEntityType.ETree)
            {
                Field tmpField = mParent.EntityHolder as Field;
                tmpField.SetFading(true);
            }
        }

        public void FadeIn()
        {
            if (mOldMaterial != null)
            {
                mRenderer.material = mOldMaterial;
            }

            if (mParent != null && mParent.GetInteractEntityType() == EInteractEntityType.ETree)
            {
                Field tmpField = mParent.EntityHolder as Field;
                tmpField.SetFading(false);
            }
        }

    }
}
