using UnityEngine;

namespace SolneZa
{
    public class BitArray
    {
        public const uint NONE = 0x0;
        public const uint FULL = 0xffffffff;

        /// <summary>
        /// Judge whether value has flags by flags.
        /// </summary>
        public static bool HasFlag(uint value, uint flags)
        {
            // Returns true when any bit of flags is set in value, not only when all are. For
            // example, (0b0101, 0b0110) is true, and flags 0 always gives false.
            return (value & flags) != NONE;
        }

        /// <summary>
        /// Do OR operation between value and flags.
        /// </summary>
        public static uint AddFlag(uint value, uint flags)
        {
            return value | flags;
        }

        /// <summary>
        /// AND ~
        /// </summary>
        public static uint RemoveFlag(uint value, uint flags)
        {
            return value & (~flags);
        }
    }
}
