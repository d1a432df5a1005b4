// Stand-in for DOTween's entry points: DOTween (To, Sequence, Kill), DOVirtual, and the manager that
// advances every live tween once a frame from a hidden behaviour on the engine's loop.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<int> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)System.Math.Round(a + (b - a) * t)));
        }

        public static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<Color>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t)));
        }

        public static Sequence Sequence()
        {
            return TweenManager.Add(new Sequence());
        }

        /// <summary>
        /// Kills every live tween whose id or target is targetOrId (or that is targetOrId); with
        /// complete, each first jumps to its end. Answers how many were killed.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int killed = 0;
            foreach (Tween t in TweenManager.Live())
            {
                if (t.active && (ReferenceEquals(t, targetOrId) || Equals(targetOrId, t.id) || Equals(targetOrId, t.target)))
                {
                    t.Kill(complete);
                    ++killed;
                }
            }
            return killed;
        }
    }

    public static class DOVirtual
    {
        /// <summary>Tweens a value from from to to, handing each step's value to onVirtualUpdate.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            return DOTween.To(() => value, x =>
            {
                value = x;
                onVirtualUpdate(x);
            }, to, duration);
        }
    }

    static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static GameObject s_Runner;

        // A new boot (EngineLoop.Reset) starts with none of the previous boot's tweens.
        static TweenManager() { EngineLoop.Resetting += s_Tweens.Clear; }

        internal static T Add<T>(T t) where T : Tween
        {
            if (s_Runner == null)
            {
                s_Runner = new GameObject("[DOTween]");
                s_Runner.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(s_Runner);
                s_Runner.AddComponent<DOTweenRunner>();
            }
            s_Tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            s_Tweens.Remove(t);
        }

        internal static Tween[] Live()
        {
            return s_Tweens.ToArray();
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in Live())
            {
                try
                {
                    t.Advance(dt);
                }
                catch (System.Exception e)
                {
                    // A tween whose target is gone is dropped, as DOTween's safe mode does.
                    Debug.LogWarning("DOTween: a tween failed and was killed: " + e.Message);
                    t.Kill();
                }
            }
        }
    }

    /// <summary>The hidden behaviour that drives the tweens each frame.</summary>
    class DOTweenRunner : MonoBehaviour
    {
        void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }
}
