using UnityEngine;

namespace COW
{
    /// <summary>
    /// Tuning of a player character, set on its prefab: move speeds, turn speed, the fall height
    /// that plays the falling animation, and the renderers and emotion atlas of its look.
    /// </summary>
    public class PlayerAttributes : MonoBehaviour
    {
        public float RunSpeed = 4.0f;
        public float CrouchSpeed = 2.0f;
        /// <summary>Degrees a second.</summary>
        public float FreeMoveAngularSpeed = 720.0f;
        public float HighFallingHeight = 1.5f;

        public Renderer BodyRenderer;
        public Renderer FaceRenderer;
        public UIAtlas emotionAtlasData;

        public float GetRunSpeed()
        {
            return RunSpeed;
        }

        public float GetCrouchSpeed()
        {
            return CrouchSpeed;
        }

        public float GetFreeMoveAngularSpeed()
        {
            return FreeMoveAngularSpeed;
        }

        public float GetHighFallingHeight()
        {
            return HighFallingHeight;
        }
    }
}
