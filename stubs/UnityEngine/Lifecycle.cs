// Stand-in for the Unity player's message dispatch: Awake/OnEnable/OnDisable/OnDestroy and named messages, found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Messages looks methods up by name through reflection and caches each result per type and
    /// key, misses included. Lifecycle sends Awake, OnEnable, OnDisable and OnDestroy through
    /// Messages. The awoken and enabledSent flags make Awake run once and keep OnEnable and
    /// OnDisable alternating. While suspended is above zero, no behaviour is woken. Destroying a
    /// GameObject first sends OnDisable through its active hierarchy. It then destroys each child's
    /// tree before its own components and unlinks it from its parent.
    /// </summary>
    internal static class Messages
    {
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // The named method of the behaviour's class or its bases (private ones too) taking the given number of
        // parameters (0 or 1); with a negative count, one taking |count|-1 parameters is preferred, else the other.
        internal static MethodInfo Find(Type type, string name, int parameterCount = -1)
        {
            if (parameterCount < 0)
            {
                int first = -parameterCount - 1;
                return Find(type, name, first) ?? Find(type, name, 1 - first);
            }
            Dictionary<string, MethodInfo> byName;
            if (!cache.TryGetValue(type, out byName)) cache[type] = byName = new Dictionary<string, MethodInfo>();
            string key = parameterCount == 0 ? name : name + "/1";
            MethodInfo found;
            if (byName.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition);
            }
            byName[key] = found;
            return found;
        }

        // Calls the named method if the behaviour has it; a method that gives an IEnumerator runs as a coroutine.
        // Without an argument only a method without parameters is called (the engine's own messages); with one,
        // a method taking one parameter is preferred, else one without.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = Find(mb.GetType(), name, withArg ? (arg == null ? -1 : -2) : 0);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try
            {
                IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
            }
            catch (ArgumentException e)
            {
                Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": " + e.Message);
            }
            return true;
        }
    }

    internal static class Lifecycle
    {
        internal static int suspended;

        internal static void Added(Component c)
        {
            var mb = c as MonoBehaviour;
            if (mb != null && suspended == 0 && c.go.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (suspended > 0) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                EngineLoop.Register(mb);
                // An Awake that returns an IEnumerator is started as a coroutine here, unlike
                // Unity, where Awake cannot act as a coroutine.
                Messages.Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enabledSent && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.enabledSent = true;
                Messages.Call(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.enabledSent)
            {
                mb.enabledSent = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        // Wakes every behaviour of an active hierarchy (after a copy or a prefab is made live).
        internal static void Activate(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            HierarchyActiveChanged(root, true);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                if (active && !go.activeInHierarchy) return;
                if (active) Wake(mb);
                else
                {
                    Sleep(mb);
                    EngineLoop.StopCoroutines(mb, null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.go.activeSelf) HierarchyActiveChanged(child.go, active);
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || mb.destroyed || !mb.go.activeInHierarchy) return;
            if (enabled) Wake(mb);
            else Sleep(mb);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.destroyed || c is Transform) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                Sleep(mb);
                if (mb.awoken) Messages.Call(mb, "OnDestroy");
                EngineLoop.StopCoroutines(mb, null);
            }
            c.destroyed = true;
            if (c.go != null) c.go.components.Remove(c);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) HierarchyActiveChanged(go, false);
            DestroyTree(go);
            Transform t = go.transform;
            if (t.parentInternal != null) t.parentInternal.children.Remove(t);
            t.parentInternal = null;
            EngineLoop.RemoveRoot(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.go);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            go.transform.destroyed = true;
            go.destroyed = true;
        }
    }
}
