/*
 * Forwards each TsiU logger message to Debugger.Log.
 */
using UnityEngine;

namespace COW {
    public class UnityLogListener : TsiU.TILoggerListener {
        public void log(string msg) {
            Debugger.Log(msg);
        }
    }
}
