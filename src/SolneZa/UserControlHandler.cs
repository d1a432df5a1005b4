/*
 * Sticks are indexed in the order AddAxisData adds them: index 0 is the moving stick that
 * GetShiftedDirectionWithCamera reads, and index 1 is the aiming stick. Update must run each frame
 * before a stick's Direction is read. SetCameraDir sets the vectors that turn stick drags into
 * ground directions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// The local player's touch sticks. Each frame (Update) the screen's touches are read: a new
    /// touch takes the free stick whose area holds it (an area added with AddFixedPositionAxisArea,
    /// else the left or right half of the screen), drags it while it moves and lets it go when it
    /// ends. GetShiftedDirectionWithCamera turns the moving stick into a ground direction.
    /// </summary>
    public class UserControlHandler
    {
        /// <summary>
        /// Static and keyed by stick type, so every handler shares these areas and adding one for a
        /// type again replaces the earlier one.
        /// </summary>
        private static Dictionary<UserControlAxisData.EAxisDataType, UserButtonArea> s_FixedAreas =
            new Dictionary<UserControlAxisData.EAxisDataType, UserButtonArea>();

        private List<UserControlAxisData> m_Axes = new List<UserControlAxisData>();
        private Vector3 m_CameraRight = Vector3.right;
        private Vector3 m_CameraForward = Vector3.forward;

        public bool isPlayerControllerLocked = false;

        public static void AddFixedPositionAxisArea(UserControlAxisData.EAxisDataType axisType, int key, Vector2 screenPos, Vector2 screenZone, EInputButtonType buttonType)
        {
            s_FixedAreas[axisType] = new UserButtonArea(key, screenPos, screenZone, buttonType);
        }

        public void AddAxisData(Axis xAxis, Axis yAxis, float deadZone, UserControlAxisData.EAxisDataType axisType, EAxisPositionType positionType)
        {
            UserControlAxisData data = new UserControlAxisData();
            data.XAxis = xAxis;
            data.YAxis = yAxis;
            data.DeadZone = deadZone;
            data.AxisType = axisType;
            data.PositionType = positionType;
            m_Axes.Add(data);
        }

        public UserControlAxisData GetAxisData(int index)
        {
            return (index >= 0 && index < m_Axes.Count) ? m_Axes[index] : null;
        }

        public void SetCameraDir(Vector3 right, Vector3 forward)
        {
            m_CameraRight = right;
            m_CameraForward = forward;
        }

        public void Update(float gameTime, float deltaTime)
        {
            // While locked, every stick is released each frame and no touch is read, so unlocking
            // starts with all sticks free.
            if (isPlayerControllerLocked)
            {
                for (int i = 0; i < m_Axes.Count; i++)
                {
                    m_Axes[i].End();
                }
                return;
            }

            for (int t = 0; t < Input.touchCount; t++)
            {
                Touch touch = Input.GetTouch(t);
                UserControlAxisData axis = FindAxisOfFinger(touch.fingerId);
                if (axis == null)
                {
                    // A touch without a stick can take one only as it begins; one that starts
                    // outside every area never takes a stick, even if it later slides into one.
                    if (touch.phase == TouchPhase.Began)
                    {
                        axis = FindAxisForPosition(touch.position);
                        if (axis != null)
                        {
                            axis.Begin(touch.fingerId, touch.position);
                        }
                    }
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    axis.End();
                }
                else
                {
                    // Moved and Stationary phases both land here and recompute the drag from the
                    // touch's start.
                    axis.Move(touch.position);
                }
            }

            // A stick whose touch is gone is let go.
            for (int i = 0; i < m_Axes.Count; i++)
            {
                // Covers a touch that vanishes from Input without an Ended or Canceled phase
                // having been seen.
                if (m_Axes[i].IsTouched() && !HasTouch(m_Axes[i].Finger))
                {
                    m_Axes[i].End();
                }
            }
        }

        /// <summary>
        /// The moving (left) stick as a direction on the ground, from the camera's right and
        /// forward; speedFactor grows with the drag up to maxSpeedFactor at maxDraggingDistanceInCenti
        /// centimetres of screen.
        /// </summary>
        public Vector3 GetShiftedDirectionWithCamera(Camera camera, float maxSpeedFactor, float maxDraggingDistanceInCenti, out float speedFactor)
        {
            speedFactor = 0f;
            UserControlAxisData axis = GetAxisData((int)ControlAxis.Axis_Move);
            if (axis == null || !axis.IsTouched() || axis.Direction == Vector3.zero)
            {
                return Vector3.zero;
            }

            // Stick x scales the camera's right and stick z its forward; zeroing y keeps the
            // result on the ground before it is normalized to length 1.
            Vector3 dir = m_CameraRight * axis.Direction.x + m_CameraForward * axis.Direction.z;
            dir.y = 0f;
            dir.Normalize();

            // Screen.dpi is 0 when unknown, and 160 is used then. For example, a 160-pixel drag at
            // 160 dpi is 1 inch, or 2.54 cm; with maxDraggingDistanceInCenti 5.08 that is half the
            // range, so speedFactor is 0.5 times maxSpeedFactor, and any drag of 5.08 cm or more
            // gives the full factor.
            float dpi = Screen.dpi > 0f ? Screen.dpi : 160f;
            float dragInCenti = axis.Direction.magnitude / dpi * 2.54f;
            speedFactor = Mathf.Clamp01(dragInCenti / maxDraggingDistanceInCenti) * maxSpeedFactor;
            return dir;
        }

        private UserControlAxisData FindAxisOfFinger(int finger)
        {
            for (int i = 0; i < m_Axes.Count; i++)
            {
                if (m_Axes[i].Finger == finger)
                {
                    return m_Axes[i];
                }
            }
            return null;
        }

        private UserControlAxisData FindAxisForPosition(Vector2 screenPos)
        {
            for (int i = 0; i < m_Axes.Count; i++)
            {
                UserControlAxisData axis = m_Axes[i];
                // Sticks are tried in list order and the first free one whose area holds the touch
                // wins; a touched stick or one of type None is never picked.
                if (axis.IsTouched() || axis.PositionType == EAxisPositionType.None)
                {
                    continue;
                }
                UserButtonArea area;
                // With a fixed area for its type, the area must be enabled and hold the touch,
                // tested with the stick's ScreenMargin. Without one, Left takes touches left of
                // mid-screen, Right takes the rest and Center takes none: on a 1080-wide screen, x
                // 300 goes to Left and x 800 to Right.
                bool inArea = s_FixedAreas.TryGetValue(axis.AxisType, out area)
                    ? area.IsEnable() && area.InButtonRange(screenPos, axis.ScreenMargin)
                    : (axis.AxisType == UserControlAxisData.EAxisDataType.Left) == (screenPos.x < Screen.width * 0.5f)
                        && axis.AxisType != UserControlAxisData.EAxisDataType.Center;
                if (inArea)
                {
                    return axis;
                }
            }
            return null;
        }

        private static bool HasTouch(int finger)
        {
            for (int t = 0; t < Input.touchCount; t++)
            {
                if (Input.GetTouch(t).fingerId == finger)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
