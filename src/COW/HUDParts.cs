using UnityEngine;
using SolneZa;


namespace COW
{
    /// <summary>
    /// Bit flags that choose which in-game controls show. Each part uses its own bit, so parts can
    /// be combined with OR.
    /// </summary>
    public class HUDParts
    {
        // move joystick
        public static uint MoveAxis = 1 << 0;
        // invenvoty
        public static uint Inventory = 1 << 1;

        // pickup item or action on target
        public static uint PickButton = 1 << 2;
        // using item
        public static uint UseButton = 1 << 3;
        // right... etc
        public static uint RightSide= 1 << 4;

        // time, game player stats... etc.
        public static uint TopSide = 1 << 5;

        /// <summary>
        /// All bits are set, so HasFlag(All, x) is true for any x.
        /// </summary>
        public static uint All = uint.MaxValue;

        public static bool HasFlag(uint flag, uint goalFlag)
        {
            // True only when every bit of goalFlag is set. For example, flag 0b011 with goal 0b101
            // gives false. A goal of 0 is always true.
            return (flag & goalFlag) == goalFlag;
        }
    }


}
