// Stand-in for UnityEngine.Input: the device's sensors and touches. No sensor moves here; touches are put in
// by the start (EngineLoop.SetTouch/EndTouch) and move on through their phases from frame to frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly List<Touch> touches = new List<Touch>();

        /// <summary>
        /// Unity's gyroscope must be enabled and also reports attitude and rotation rates; only
        /// userAcceleration exists here.
        /// </summary>
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        internal static void SetTouch(int fingerId, Vector2 position)
        {
            int i = touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0)
            {
                touches.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
                return;
            }
            Touch touch = touches[i];
            touch.deltaPosition = position - touch.position;
            touch.position = position;
            if (touch.phase != TouchPhase.Began) touch.phase = touch.deltaPosition == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved;
            touches[i] = touch;
        }

        internal static void EndTouch(int fingerId)
        {
            int i = touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            Touch touch = touches[i];
            touch.phase = TouchPhase.Ended;
            touch.deltaPosition = Vector2.zero;
            touches[i] = touch;
        }

        // After a frame: ended touches are gone, the others hold still until moved again.
        internal static void EndFrame()
        {
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++)
            {
                Touch touch = touches[i];
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
                touches[i] = touch;
            }
        }

        internal static void Reset() { touches.Clear(); }
    }

    public struct Touch
    {
        /// <summary>
        /// Only four members; Unity's Touch also has tapCount, deltaTime, pressure, radius and
        /// type.
        /// </summary>
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public Vector3 userAcceleration { get { return Vector3.zero; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
