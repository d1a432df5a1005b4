// Stand-in for UnityEngine.Animator and the legacy Animation: parameters and current state are kept; a clip is art,
// but a prefab's Animator may list its states with their length and events (function, time, parameter), and
// those events are sent to the animator's object as the state plays. A trigger named after a state plays it;
// a state that does not loop goes on to its "next" state (or the first state) when it ends.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimatorStateData
    {
        public string name;
        public float length = 1f;
        public bool loop;
        public string next;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    [Serializable]
    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;

        // the prefab's short names
        public string function { get { return functionName; } set { functionName = value; } }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) { return stateName != null && (name == stateName || name == "Base Layer." + stateName); }
    }

    public class RuntimeAnimatorController : Object { }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();

        public List<AnimatorStateData> states = new List<AnimatorStateData>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        AnimatorStateData current;
        string currentName;
        float stateTime;

        public Animator() { all.Add(this); }

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float lookAtWeight { get; private set; }
        public Vector3 lookAtPosition { get; private set; }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) ? v : triggers.Contains(name); }
        public void SetTrigger(string name)
        {
            // A trigger named after a known state jumps straight into that state while the
            // animator is active, and any other name is stored as a pending trigger; Unity instead
            // only sets a parameter that its transitions read.
            if (FindState(name) != null && isActiveAndEnabled) Play(name);
            else triggers.Add(name);
        }
        public void ResetTrigger(string name) { triggers.Remove(name); }

        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        public void SetLookAtWeight(float weight) { lookAtWeight = weight; }
        /// <summary>
        /// The body, head and eyes weights are ignored in this stub; Unity's IK uses them.
        /// </summary>
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight) { lookAtWeight = weight; }
        public void SetLookAtPosition(Vector3 position) { lookAtPosition = position; }

        /// <summary>
        /// The layer argument is ignored here, while Unity plays the state on the layer it names.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(stateName);
            if (normalizedTime > 0f && current != null) stateTime = normalizedTime * current.length;
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            Enter(stateName);
            if (fixedTime > 0f) stateTime = fixedTime;
        }

        /// <summary>
        /// Always false in this stub, which switches states at once; Unity answers true while a
        /// transition runs.
        /// </summary>
        public bool IsInTransition(int layerIndex) { return false; }
        /// <summary>
        /// layerIndex is ignored, so every layer reports the one current state, unlike Unity, which
        /// keeps a state per layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float length = current != null ? current.length : 1f;
            return new AnimatorStateInfo
            {
                stateName = currentName, length = length,
                normalizedTime = length > 0f ? stateTime / length : 1f
            };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }

        AnimatorStateData FindState(string name)
        {
            string shortName = name.StartsWith("Base Layer.") ? name.Substring(11) : name;
            return states.FirstOrDefault(s => s.name == shortName);
        }

        void Enter(string name)
        {
            current = FindState(name);
            currentName = current != null ? current.name : name;
            stateTime = 0f;
            // an event at the state's very start fires on the next tick
            pendingStart = true;
        }
        bool pendingStart;

        void Tick(float dt)
        {
            if (current == null && currentName == null && states.Count > 0) Enter(states[0].name);
            if (current == null) return;
            float from = stateTime;
            stateTime += dt * speed;
            float length = current.length;
            AnimatorStateData playing = current;
            Fire(playing, from, Math.Min(stateTime, length), pendingStart);
            pendingStart = false;
            if (current != playing || stateTime < length || length <= 0f && playing.loop) return;
            if (playing.loop)
            {
                while (stateTime >= length && current == playing)
                {
                    stateTime -= length;
                    Fire(playing, 0f, Math.Min(stateTime, length), true);
                }
            }
            else if (playing.next != null || (states.Count > 0 && states[0] != playing))
            {
                float over = stateTime - length;
                Enter(playing.next ?? states[0].name);
                stateTime = over;
            }
        }

        void Fire(AnimatorStateData state, float from, float to, bool includeFrom)
        {
            foreach (AnimationEvent e in state.events.ToArray())
            {
                if ((e.time > from || (includeFrom && e.time >= from)) && e.time <= to && current == state && !destroyed) Send(e);
            }
        }

        void Send(AnimationEvent e)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                var m = Messages.Find(mb.GetType(), e.functionName, -2);
                // A component without the method is skipped silently; Unity logs an error when an
                // event has no receiver on the object.
                if (m == null) continue;
                var ps = m.GetParameters();
                object arg = null;
                if (ps.Length == 1)
                {
                    Type t = ps[0].ParameterType;
                    arg = t == typeof(AnimationEvent) ? e : t == typeof(string) ? e.stringParameter : t == typeof(float) ? e.floatParameter
                        : t == typeof(int) ? (object)e.intParameter : e.objectReferenceParameter;
                }
                Messages.Call(mb, e.functionName, arg, true);
            }
        }

        internal static void TickAll(float dt)
        {
            all.RemoveAll(a => a.destroyed);
            foreach (Animator a in all.ToArray())
            {
                if (a.isActiveAndEnabled) a.Tick(dt);
            }
        }

        internal static void Reset() { all.Clear(); }
    }

    public class AnimationState
    {
        public float length { get; internal set; }
    }

    // The legacy Animation component: its clips by name (nothing plays).
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];

        public AnimationState this[string name]
        {
            get
            {
                AnimationClip c = Clip(name);
                return c == null ? null : new AnimationState { length = c.length };
            }
        }
        AnimationClip Clip(string name) { return clip != null && clip.name == name ? clip : clips.FirstOrDefault(x => x != null && x.name == name); }
        public bool Play(string animation) { return Clip(animation) != null; }
    }
}
