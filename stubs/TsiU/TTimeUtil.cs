// Stand-in for TsiU's TTimeUtil: the clock of the toolkit, in wall-clock seconds (a steady clock,
// not the game's frame time).
using System.Diagnostics;

namespace TsiU
{
    public static class TTimeUtil
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();

        /// <summary>Seconds since the toolkit's clock started.</summary>
        public static double GetNowTimeS()
        {
            return s_Clock.Elapsed.TotalSeconds;
        }
    }
}
