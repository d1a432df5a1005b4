// Stand-in for UnityEngine.Camera: keeps its settings and projects points with its transform,
// field of view (or orthographic size) and the screen (or target texture) size. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public Camera() { cameras.Add(this); }

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public Shader replacementShader { get; private set; }

        public static Camera main
        {
            get { return Live().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
        public static Camera[] allCameras { get { return Live().ToArray(); } }

        static IEnumerable<Camera> Live()
        {
            cameras.RemoveAll(c => c.destroyed);
            return cameras.Where(c => c.go != null && c.enabled && c.go.activeInHierarchy);
        }

        Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }
        /// <summary>
        /// Internal and read-only here, always derived from the pixel size; Unity's aspect is
        /// public and scripts can set it.
        /// </summary>
        internal float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

        /// <summary>
        /// The tag argument is ignored here; Unity uses it to pick which subshaders replace an
        /// object's shaders.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; }

        // Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
        void HalfSize(out float halfW, out float halfH)
        {
            halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            halfW = halfH * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfW, halfH;
            HalfSize(out halfW, out halfH);
            float scale = orthographic ? 1f : (Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z);
            return new Vector3(0.5f + local.x / (scale * halfW) * 0.5f, 0.5f + local.y / (scale * halfH) * 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfW, halfH;
            HalfSize(out halfW, out halfH);
            float scale = orthographic ? 1f : position.z;
            var local = new Vector3((position.x - 0.5f) * 2f * halfW * scale, (position.y - 0.5f) * 2f * halfH * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        /// <summary>
        /// Private here, unlike Unity's public ViewportToScreenPoint and ScreenToViewportPoint.
        /// </summary>
        Vector3 ViewportToScreenPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z);
        }
        Vector3 ScreenToViewportPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3(r.width > 0f ? (p.x - r.x) / r.width : 0f, r.height > 0f ? (p.y - r.y) / r.height : 0f, p.z);
        }


        internal static void Reset() { cameras.Clear(); }
    }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1 }
}
