// Stand-in for Unity Standard Assets' TiltShift image effect (UnityStandardAssets.ImageEffects):
// a camera effect that blurs the picture away from a band; nothing is drawn here, the component
// keeps its settings and its enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class TiltShift : MonoBehaviour
    {
        /// <summary>How wide the blurred part is; 0 leaves the picture sharp.</summary>
        public float blurArea = 1.0f;
    }
}
