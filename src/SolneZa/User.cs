/*
 * Gives each input control an integer slot and maps it to a name string, holds per-touch state,
 * and defines the screen regions that decide whether a touch lands on a button. Slots 0–5 are
 * three horizontal/vertical axis pairs and slots 6–13 are eight buttons. UserControlMapping turns
 * a slot into its name. UserControlConfigs is a static set of tunable values for the on-screen
 * sticks and aiming. Its fields can be changed at runtime, but its property-backed values are
 * fixed by their getters.
 */
namespace SolneZa
{
    using UnityEngine;

    /// <summary>
    /// AXIS_START/AXIS_END and BUTTON_START/BUTTON_END are inclusive bounds, and TOTAL_NUM (14) is
    /// one past the last slot, so it can size arrays indexed by slot.
    /// </summary>
    public class UserControlKey
    {
        public const int HORIZONTAL = 0;
        public const int VERTICAL = 1;
        // second axis
        public const int HORIZONTAL2 = 2;
        public const int VERTICAL2 = 3;
        // third axis
        public const int HORIZONTAL3 = 4;
        public const int VERTICAL3 = 5;
        // buttons
        public const int ACTION1 = 6;
        public const int ACTION2 = 7;
        public const int ACTION3 = 8;
        public const int ACTION4 = 9;
        public const int ACTION5 = 10;
        public const int ACTION6 = 11;
        public const int ACTION7 = 12;
        public const int ACTION8 = 13;

        public const int TOTAL_NUM = 14;

        public const int AXIS_START = 0;
        public const int AXIS_END = 5;
        public const int BUTTON_START = 6;
        public const int BUTTON_END = 13;

        /// <summary>
        /// These number the three axis pairs 0..2 and are not slot numbers: pair 1 covers slots 2
        /// and 3.
        /// </summary>
        public const int AXIS_COUNT = 3;
        public const int AXIS_LEFT = 0;
        public const int AXIS_RIGHT = 1;
        public const int AXIS_CENTER = 2;
    }

    public class UserControlMapping
    {
        /// <summary>
        /// Indexed by slot number. The constructor fills all 14 entries, so no in-range lookup
        /// returns null.
        /// </summary>
        private string[] m_KeyMapping = new string[UserControlKey.TOTAL_NUM];
        public UserControlMapping()
        {
            m_KeyMapping[0] = "Horizontal";
            m_KeyMapping[1] = "Vertical";

            m_KeyMapping[2] = "Horizontal2";
            m_KeyMapping[3] = "Vertical2";

            m_KeyMapping[4] = "Horizontal3";
            m_KeyMapping[5] = "Vertical3";

            m_KeyMapping[6] = "Action1";
            m_KeyMapping[7] = "Action2";
            m_KeyMapping[8] = "Action3";
            m_KeyMapping[9] = "Action4";
            m_KeyMapping[10] = "Action5";
            m_KeyMapping[11] = "Action6";
            m_KeyMapping[12] = "Action7";
            m_KeyMapping[13] = "Action8";
        }

        /// <summary>
        /// Out-of-range keys return an empty string instead of throwing: -1 or 14 both give "",
        /// while 6 gives "Action1".
        /// </summary>
        public string GetKeyDesc(int key)
        {
            if (0 > key || key >= UserControlKey.TOTAL_NUM) { return string.Empty; }
            return m_KeyMapping[key];
        }
    }

    public class UserControlTouchInfo
    {
        public int TouchFinger;
        public Vector3 TouchPosition;
        public TouchPhase TouchPhase;
        public Vector3 DeltaPosition;                //2d screen space
        public UserControlTouchInfo()
        {
            // -1 marks no finger assigned, and the phase starts as Ended, so a new instance reads
            // as an idle touch.
            TouchFinger = -1;
            TouchPosition = Vector3.zero;
            DeltaPosition = Vector3.zero;
            TouchPhase = TouchPhase.Ended;
        }

        /// <summary>
        /// Copies each field from t, and all of them are value types. A null t throws
        /// NullReferenceException.
        /// </summary>
        public void Copy(UserControlTouchInfo t)
        {
            this.TouchFinger = t.TouchFinger;
            this.TouchPosition = t.TouchPosition;
            this.TouchPhase = t.TouchPhase;
            this.DeltaPosition = t.DeltaPosition;
        }
    }
}

namespace SolneZa
{
    using UnityEngine;
    using SolneZa;

    // 摇杆控制参数
    public static class UserControlConfigs
    {
        /// <summary>
        /// This is a compile-time const, while the right-hand value comes from a property getter.
        /// Both currently yield FixedRegion.
        /// </summary>
        public const EAxisPositionType LeftAxixType = EAxisPositionType.FixedRegion;

        public static EAxisPositionType RightAxixType
        {
            get {
                return EAxisPositionType.FixedRegion;
            }
        }

        public static bool UseChangeFinger = false;

        public static float InitialDeadZoneSizeRatio = -1;
        public static float LeaveDeadZoneMoveLengthRatio = 0.2f;
        public static float DeadZoneIndicatorDelayTime = 0.5f;

        // 射击瞄准配置
        public static bool LerpAimRotation = false;                  // 在有效范围内进行插值

        #region 瞄准放缩

        public static float AimRotationLerpRatio = 0.5f;         //在结束半区定位时，插值转向方向
        public static float AimRotationLerpOuterRatio = 0.8f;    //在大角度转向时，瞄准区域插值比例
        public static float AimRotationLerpInnerRatio = 0.3f;    //在小角度转向时，瞄准区域插值比例
        public static float MinInverseRotAngle = 0.01f;          //最小反向操作修正角度
        #endregion

        // 射击瞄准
        public static bool UpdateRightAxisFirst = false;            //射击实时更新(更新右轴的顺序)
        public static int AimHideAxisDelayFrame = 1;                //瞄准点推出后延迟摇杆隐藏帧数
        public static bool CancelRightAxisOnShortTap = true;      //点击取消瞄准

        public static bool DebugAxis = false;

        /// <summary>
        /// Always returns RightAxisMoveTypeL. RightAxisMoveTypeP is not read anywhere in this code.
        /// </summary>
        public static EAxisMoveType RightAxisMoveType
        {
            get
            {
                return RightAxisMoveTypeL;
            }
        }

        public static EAxisMoveType RightAxisMoveTypeL = EAxisMoveType.InverseRestricted;
        public static EAxisMoveType RightAxisMoveTypeP;

        // 瞄准轴半径映射
        public static float AimAxisRadius = 180.0f;

        // 右摇杆反向操作比例
        public static float InverseMoveRate = 0.5f;

        public static float AxisMoveRegionRadiusMinScale = 1.0f;
        public static float AxisMoveRegionRadiusMaxScale = 1.1333333f;
        public static float AxisMoveRegionRadiusScaleRate = 1.0f;

        /// <summary>
        /// Mathf.Lerp clamps the rate to 0..1, so the scale stays between 1.0 and 1.1333333. For
        /// example, a rate of 0.5 gives about 1.0666667.
        /// </summary>
        public static float AxisMoveRegionRadiusScale
        {
            get
            {
                return Mathf.Lerp(AxisMoveRegionRadiusMinScale, AxisMoveRegionRadiusMaxScale, AxisMoveRegionRadiusScaleRate);
            }
        }

        public static bool UseExtraTap = true;

        //是否显示取消按钮
        public static bool ShowCancelBtn {
            get{
                return true;
            }
        }
    }

    /// <summary>
    /// A button region on screen, centred on Position. How Size is read depends on the button type.
    /// </summary>
    public class UserButtonArea
    {
        private Vector2 m_Position;
        private Vector2 m_Size;
        private EInputButtonType m_ButtonType;
        private bool m_Enable = true;

        public UserButtonArea(int key, Vector2 pos, Vector2 size, EInputButtonType buttonType)
        {
            m_Position = pos;
            m_Size = size;
            m_ButtonType = buttonType;
            m_Enable = true;
            this.Key = key;
        }

        // 按键对应键值
        public int Key { get; protected set; }

        public Vector2 Position { get { return m_Position; } }

        public Vector2 Size { get { return m_Size; } }

        /// <summary>
        /// For Radius buttons, Size.y is the radius and the test is distance &lt;= Size.y + radius.
        /// For Box buttons, Size is a half-extent on each axis, widened by radius. Example:
        /// position (100,100), size (20,10), radius 5, point (124,112) gives |24| &lt;= 25 and |12|
        /// &lt;= 15, so true. Other types always return false, and the enable flag is not checked
        /// here.
        /// </summary>
        public bool InButtonRange(Vector2 point, float radius) //screen space point
        {
            if (m_ButtonType == EInputButtonType.Radius)
            {
                var dist = (point - m_Position).magnitude;
                if (dist <= (m_Size.y + radius))
                {
                    return true;
                }
                return false;
            }
            else if (m_ButtonType == EInputButtonType.Box)
            {
                if (Mathf.Abs((point.x - m_Position.x)) <= (m_Size.x + radius) &&
                     Mathf.Abs((point.y - m_Position.y)) <= (m_Size.y + radius))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public void Enable(bool v)
        {
            // Only stores the flag that IsEnable reports.
            m_Enable = v;
        }

        public bool IsEnable()
        {
            return m_Enable;
        }
    }
}
