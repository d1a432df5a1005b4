// Stand-in for UnityEngine.Input: the device's sensors and touches. No sensor moves here, and the screen is not
// touched: the start sends its touches to the widgets as NGUI's UICamera does.
using System;

namespace UnityEngine
{
    public static class Input
    {
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
    }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public class Gyroscope
    {
        public Vector3 userAcceleration { get { return Vector3.zero; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
}
