/*
 * One grid cell of an explore layout. It holds coordinates, a type that starts as a block, and
 * open or closed exits in four directions indexed by EExploreDirection.
 */
using System;

namespace Winter
{
    public class ExploreCell
    {
        public ExploreCell(uint x, uint y)
        {
            CellX = x;
            CellY = y;

            for (int i = 0; i < 4; ++i)
            {
                mExits[i] = false;
            }
        }

        public UInt32 CellX;
        public UInt32 CellY;

        public EExploreCellType CellType = EExploreCellType.EECT_Block;

        protected bool[] mExits = new bool[4];
        public bool[] Exits { get { return mExits; } }

        public void SetExit(EExploreDirection eDir, bool exit)
        {
            mExits[(int)eDir] = exit;
        }

        /// <summary>
        /// Builds one '1' or '0' per direction in enum order. For example, with four directions,
        /// exits open at 0 and 2 give "1010".
        /// </summary>
        public string GetDirCode()
        {
            string ret = string.Empty;
            for (int i = 0; i < (int)EExploreDirection.Max; ++i)
            {
                if (mExits[i])
                {
                    ret += "1";
                }
                else
                {
                    ret += "0";
                }
            }
            return ret;
        }
    }
}
