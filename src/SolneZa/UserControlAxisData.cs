using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// One on-screen stick: the touch holding it, where that touch started and the drag from
    /// there (Direction, screen x as x and screen y as z, in pixels), with the options the HUD sets.
    /// </summary>
    public class UserControlAxisData
    {
        public enum EAxisDataType
        {
            Left,
            Right,
            Center,
        }

        public EAxisDataType AxisType;
        public EAxisPositionType PositionType;
        public Axis XAxis;
        public Axis YAxis;
        public float DeadZone;
        public int ScreenMargin = 0;
        public EAxisMoveType MoveType = EAxisMoveType.NoMove;
        public float AxisMoveRegionRadius = 0f;
        public bool InCancelRegion = false;

        private int m_Finger = -1;
        private Vector3 m_StartScreenPos = Vector3.zero;
        private Vector3 m_Direction = Vector3.zero;

        public Vector3 Direction
        {
            get { return m_Direction; }
        }

        public int Finger
        {
            get { return m_Finger; }
        }

        public bool IsTouched()
        {
            return m_Finger >= 0;
        }

        public Vector3 GetStartScreenPos()
        {
            return m_StartScreenPos;
        }

        public void Begin(int finger, Vector2 screenPos)
        {
            m_Finger = finger;
            m_StartScreenPos = new Vector3(screenPos.x, screenPos.y, 0f);
            m_Direction = Vector3.zero;
        }

        /// <summary>
        /// The drag to screenPos; within the dead zone it counts as none.
        /// </summary>
        public void Move(Vector2 screenPos)
        {
            Vector3 drag = new Vector3(screenPos.x - m_StartScreenPos.x, 0f, screenPos.y - m_StartScreenPos.y);
            if (AxisMoveRegionRadius > 0f && MoveType == EAxisMoveType.InverseRestricted && drag.magnitude > AxisMoveRegionRadius)
            {
                drag = drag.normalized * AxisMoveRegionRadius;
            }
            m_Direction = drag.magnitude < DeadZone ? Vector3.zero : drag;
        }

        public void End()
        {
            m_Finger = -1;
            m_Direction = Vector3.zero;
            InCancelRegion = false;
        }
    }
}
