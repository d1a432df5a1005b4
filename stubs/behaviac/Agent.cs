// Stand-in for the behaviac runtime's agent side: Agent (a behaviour whose trees the runtime ticks),
// EBTStatus, Workspace (where exported trees are read from), behaviac.Debug and Utils.
// This stand-in keeps the registration tables (AgentMeta.cs) but reads no exported tree files:
// btload answers false, and an agent without a current tree reports BT_INVALID.
using System.Collections;
using UnityEngine;

namespace behaviac
{
    public enum EBTStatus
    {
        BT_INVALID,
        BT_RUNNING,
    }

    public class Agent : MonoBehaviour
    {
        public static void LogMessage(string message)
        {
            UnityEngine.Debug.Log("[behaviac] " + message);
        }

        public static void VectorAdd(IList vector, object element)
        {
            vector.Add(element);
        }

        public static void VectorClear(IList vector)
        {
            vector.Clear();
        }

        public static bool VectorContains(IList vector, object element)
        {
            return vector.Contains(element);
        }

        public static int VectorLength(IList vector)
        {
            return vector.Count;
        }

        public static void VectorRemove(IList vector, object element)
        {
            vector.Remove(element);
        }

        /// <summary>Loads the tree exported as Workspace.FilePath/name; this stand-in reads none.</summary>
        public bool btload(string relativePath)
        {
            Debug.LogWarning("btload " + relativePath + ": exported trees are not read (" + Workspace.Instance.FilePath + ")");
            return false;
        }

        /// <summary>Makes a loaded tree the one btexec ticks; no tree is ever loaded here.</summary>
        public void btsetcurrent(string relativePath)
        {
            Debug.LogWarning("btsetcurrent " + relativePath + ": not loaded");
        }

        /// <summary>Ticks the current tree: without one the status is BT_INVALID.</summary>
        public EBTStatus btexec()
        {
            return EBTStatus.BT_INVALID;
        }

        /// <summary>Sends an event to the current tree; without one nothing listens.</summary>
        public void FireEvent<T>(string eventName, T param)
        {
        }
    }

    public class Workspace
    {
        public enum EFileFormat
        {
            EFF_xml = 1,
        }

        static readonly Workspace s_Instance = new Workspace();

        public static Workspace Instance
        {
            get { return s_Instance; }
        }

        public string FilePath { get; set; }

        public EFileFormat FileFormat { get; set; }
    }

    public static class Debug
    {
        public static void LogWarning(string message)
        {
            UnityEngine.Debug.LogWarning("[behaviac] " + message);
        }
    }

    public static class Utils
    {
        /// <summary>The agent a method runs on: "Self" (or nothing) names the agent itself.</summary>
        public static Agent GetParentAgent(Agent self, string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName) || instanceName == "Self")
            {
                return self;
            }
            // Named (global) agents are never bound by the game.
            return null;
        }
    }
}
