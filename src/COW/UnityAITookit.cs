/*
 * Starts and stops the TsiU AI toolkit; on start it also sends the toolkit's logger output to
 * Debugger through a UnityLogListener.
 */
using UnityEngine;

namespace COW {
    public class UnityAITookit {
        public static void Init() {
            TsiU.TAIToolkit.Init();
            TsiU.TSingleton<TsiU.TLogger>.instance.AddLogListener(new UnityLogListener());
        }

        public static void Uninit() {
            TsiU.TAIToolkit.Uninit();
        }
    }
}
