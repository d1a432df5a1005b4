// Stand-in for the Unity player's frame loop: the scene's objects, Start/Update/FixedUpdate/LateUpdate,
// coroutines, Invoke, end-of-frame destruction. The start (stubs/Player) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class PendingInvoke { public MonoBehaviour owner; public string method; public float time; }
        class PendingDestroy { public Object target; public float time; }

        static readonly List<GameObject> roots = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        static readonly List<KeyValuePair<AsyncOperation, int>> operations = new List<KeyValuePair<AsyncOperation, int>>();
        internal static float levelLoadTime;
        static string dataFolder;

        public static string DataFolder
        {
            get
            {
                if (dataFolder == null) DataFolder = Path.Combine(AppContext.BaseDirectory, "Data");
                return dataFolder;
            }
            set
            {
                dataFolder = Path.GetFullPath(value);
                Directory.CreateDirectory(dataFolder);
            }
        }

        public static string ResourcesFolder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        // Live scene objects, each root before its children.
        public static IEnumerable<GameObject> AllObjects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (GameObject root in roots.ToArray()) Collect(root.transform, list);
                return list;
            }
        }
        static void Collect(Transform t, List<GameObject> list)
        {
            if (t.go.destroyed || (t.go.hideFlags & HideFlags.HideInHierarchy) != 0) return;
            list.Add(t.go);
            foreach (Transform c in t.children) Collect(c, list);
        }

        internal static void AddRoot(GameObject go) { if (!go.isTemplate && !roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }

        public static void RunFrame()
        {
            // Each frame advances by exactly 1/targetFrameRate seconds, or 1/30 when it is unset.
            // Unity measures real elapsed time instead, so runs here are repeatable.
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
            float dt = 1f / fps;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            RunStarts();
            float now = Time.time;
            float fixedDt = Time.fixedDeltaTime;
            while (fixedDt > 0f && Time.fixedTime + fixedDt <= now + 1e-5f)
            {
                Time.fixedTime += fixedDt;
                Time.time = Time.fixedTime;
                Time.deltaTime = fixedDt;
                Send("FixedUpdate");
                Physics.CheckTriggers();
            }
            Time.time = now;
            Time.deltaTime = dt * Time.timeScale;

            Send("Update");
            RunInvokes();
            RunCoroutines(false);
            Animator.TickAll(Time.deltaTime);
            RunStarts();
            Send("LateUpdate");
            // Called once per frame here; Unity may call OnGUI several times a frame, once for
            // each GUI event.
            Send("OnGUI");
            RunCoroutines(true);
            // Delayed destruction runs after the end-of-frame coroutines here, so those coroutines
            // still see objects destroyed this frame. Unity destroys them before rendering, which
            // comes ahead of WaitForEndOfFrame.
            RunDestroys();
            RunOperations();
            Input.EndFrame();
            Time.frameCount++;
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds - 1e-4f;
            do RunFrame(); while (Time.unscaledTime < end);
        }



        // A finger on the screen at a position in pixels (from the bottom left): pressed when new, else moved.
        public static void SetTouch(int fingerId, Vector2 position) { Input.SetTouch(fingerId, position); }

        // The finger leaves the screen (its touch ends in the next frame).
        public static void EndTouch(int fingerId) { Input.EndTouch(fingerId); }

        public static void Quit()
        {
            foreach (MonoBehaviour mb in Live()) if (mb.go.activeInHierarchy) Messages.Call(mb, "OnApplicationQuit");
        }

        // Pauses or resumes the application: OnApplicationPause to every live behaviour.
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Live()) if (mb.go.activeInHierarchy) Messages.Call(mb, "OnApplicationPause", paused, true);
        }

        /// <summary>Raised first by Reset, for stand-ins that keep state of their own (singletons).</summary>
        public static event System.Action Resetting;

        public static void Reset()
        {
            if (Resetting != null) Resetting();
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.destroyed) root.DestroyNow();
            }
            roots.Clear();
            behaviours = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>();
            invokes.Clear();
            destroys.Clear();
            operations.Clear();
            PlayerPrefs.Reset();
            Resources.Reset();
            Application.Reset();
            SceneManagement.SceneManager.Reset();
            Cloner.prefabFields.Clear();
            levelLoadTime = 0f;
            Time.Reset();
            Input.Reset();
            Camera.Reset();
            Physics.Reset();
            Animator.Reset();
        }

        static MonoBehaviour[] Live()
        {
            behaviours.RemoveAll(b => b.destroyed);
            return behaviours.ToArray();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (!mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Messages.Call(mb, "Start");
                }
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Messages.Call(mb, message);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.waitOn = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) Finish(co);
                    continue;
                }
                object y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitOn = y;
                co.yieldFrame = Time.frameCount;
                var wait = y as WaitForSeconds;
                if (wait != null) co.resumeAt = Time.time + wait.seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.yieldFrame >= Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt - 1e-5f;
            var other = w as Coroutine;
            if (other != null) return other.done;
            var op = w as AsyncOperation;
            if (op != null) return op.isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == owner && (co == routine || co.routine == routine)) Finish(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner) && (methodName == null || co.methodName == methodName)) Finish(co);
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new PendingInvoke { owner = owner, method = method, time = Time.time + delay });
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke inv in invokes.OrderBy(i => i.time).ToArray())
            {
                if (!invokes.Contains(inv) || inv.time > Time.time + 1e-5f) continue;
                invokes.Remove(inv);
                if (!inv.owner.destroyed) Messages.Call(inv.owner, inv.method);
            }
        }

        // ---- async operations: done after the given number of frames ----
        internal static void Track(AsyncOperation op, int frames)
        {
            operations.Add(new KeyValuePair<AsyncOperation, int>(op, frames));
        }

        /// <summary>
        /// Each operation finishes after its given number of frames, not when real loading
        /// completes as in Unity. Progress climbs toward 0.9 and becomes 1 on finish: for example,
        /// 3 frames give 0.3, then 0.45, then 1.
        /// </summary>
        static void RunOperations()
        {
            for (int i = 0; i < operations.Count; i++)
            {
                AsyncOperation op = operations[i].Key;
                int left = operations[i].Value - 1;
                op.progress = Math.Max(op.progress, Math.Min(0.9f, 0.9f / (left + 1)));
                if (left <= 0)
                {
                    operations.RemoveAt(i--);
                    op.Finish();
                }
                else operations[i] = new KeyValuePair<AsyncOperation, int>(op, left);
            }
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (target.destroyPending && delay <= 0f) return;
            if (delay <= 0f) target.destroyPending = true;
            destroys.Add(new PendingDestroy { target = target, time = Time.time + delay });
        }

        static void RunDestroys()
        {
            foreach (PendingDestroy d in destroys.ToArray())
            {
                if (d.time > Time.time + 1e-5f) continue;
                destroys.Remove(d);
                if (!d.target.destroyed) d.target.DestroyNow();
            }
        }

        // Destroys every root object not kept by DontDestroyOnLoad (a new scene is loaded).
        internal static void ClearScene()
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.dontDestroy && (root.hideFlags & HideFlags.DontSave) != HideFlags.DontSave && !root.destroyed) root.DestroyNow();
            }
            levelLoadTime = Time.time;
        }
    }
}
