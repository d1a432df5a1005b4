// Stand-in for DOTween (DG.Tweening): Tween, the base of every tween and sequence, with its timing
// (delay, duration, loops, ease), its callbacks and its controls (Kill, Complete).
// Tweens are advanced by TweenManager on the engine's frame loop.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal float overshootOrAmplitude = 1.70158f;
        internal float period;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal Sequence sequenceParent;
        internal bool active = true;
        internal bool started;
        internal bool isComplete;
        internal float elapsed;
        int m_CompletedLoops;


        internal virtual void Deactivate()
        {
            active = false;
        }

        /// <summary>Jumps to the end (of the last loop) and calls OnComplete.</summary>
        public void Complete(bool withCallbacks)
        {
            if (!active || isComplete || loops < 0 || sequenceParent != null)
            {
                return;
            }
            GotoTime(delay + duration * loops, withCallbacks);
        }

        internal void Advance(float dt)
        {
            if (!active || isComplete)
            {
                return;
            }
            elapsed += dt;
            GotoTime(elapsed, true);
        }

        /// <summary>Full span of the tween: its delay and all its loops.</summary>
        internal float Span
        {
            get { return delay + duration * Math.Max(1, loops); }
        }

        /// <summary>Moves the tween to the given time since it was made (delay included).</summary>
        internal void GotoTime(float time, bool callbacks)
        {
            elapsed = time;
            if (time < delay || isComplete)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
                if (callbacks && onStart != null)
                {
                    onStart();
                }
                if (!active)
                {
                    return;
                }
            }

            float run = time - delay;
            int loopsDone;
            float position;
            if (duration <= 0f)
            {
                loopsDone = Math.Max(1, loops);
                position = 0f;
            }
            else
            {
                loopsDone = (int)(run / duration);
                position = run - loopsDone * duration;
                if (loops >= 0 && loopsDone >= loops)
                {
                    loopsDone = loops;
                    position = duration;
                }
            }

            if (loopsDone > m_CompletedLoops && !(loops >= 0 && loopsDone >= loops))
            {
                // A loop ended: it is finished, then the next one starts from the beginning.
                ApplyPosition(duration, callbacks);
                Rewind();
            }
            m_CompletedLoops = loopsDone;
            bool finished = loops >= 0 && loopsDone >= loops;
            ApplyPosition(finished ? duration : position, callbacks);
            if (!active)
            {
                return;
            }
            if (callbacks && onUpdate != null)
            {
                onUpdate();
            }
            if (finished && !isComplete)
            {
                isComplete = true;
                if (callbacks && onComplete != null)
                {
                    onComplete();
                }
                if (sequenceParent == null)
                {
                    this.Kill();
                }
            }
        }

        /// <summary>Back to before the first step: used when a sequence loops.</summary>
        internal void ResetForLoop()
        {
            if (started)
            {
                Rewind();
            }
            isComplete = false;
            m_CompletedLoops = 0;
            elapsed = 0f;
        }

        /// <summary>Reads the start values, when the tween starts after its delay.</summary>
        internal abstract void Startup();

        /// <summary>Sets the tweened values for a time within one loop.</summary>
        internal abstract void ApplyPosition(float position, bool callbacks);

        /// <summary>Puts the tweened values back to their start.</summary>
        internal abstract void Rewind();
    }

    /// <summary>A tween of one value.</summary>
    public abstract class Tweener : Tween
    {
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Stops the tween for good; with complete it first jumps to its end. As in DOTween, an
        /// extension: a null tween is let be.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
            {
                return;
            }
            if (complete)
            {
                t.Complete(true);
            }
            if (t.sequenceParent != null)
            {
                return;
            }
            t.Deactivate();
            TweenManager.Remove(t);
        }
    }
}
