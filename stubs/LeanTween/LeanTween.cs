// Stand-in for LeanTween: delayedCall runs an action once, a number of seconds of game time later,
// from a hidden behaviour on the engine's loop. LTDescr is the scheduled call, known by its id.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
    static int s_NextId;

    internal LTDescr(float delay, Action action)
    {
        id = ++s_NextId;
        this.delay = delay;
        this.action = action;
    }

    public int id { get; private set; }

    internal float delay;
    internal readonly Action action;
}

public static class LeanTween
{
    static readonly List<LTDescr> s_Pending = new List<LTDescr>();
    static GameObject s_Runner;

    // A new boot (EngineLoop.Reset) starts with none of the previous boot's calls.
    static LeanTween() { EngineLoop.Resetting += s_Pending.Clear; }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        if (s_Runner == null)
        {
            s_Runner = new GameObject("~LeanTween");
            s_Runner.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(s_Runner);
            s_Runner.AddComponent<LeanTweenRunner>();
        }
        LTDescr d = new LTDescr(delayTime, callback);
        s_Pending.Add(d);
        return d;
    }

    internal static void Update(float dt)
    {
        foreach (LTDescr d in s_Pending.ToArray())
        {
            d.delay -= dt;
            if (d.delay <= 0f)
            {
                s_Pending.Remove(d);
                d.action();
            }
        }
    }

    class LeanTweenRunner : MonoBehaviour
    {
        void Update()
        {
            LeanTween.Update(Time.deltaTime);
        }
    }
}
