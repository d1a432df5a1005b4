// Stand-in for DOTween's Sequence: a timeline of tweens, each placed at a time (Append after the
// rest, Join beside the last one added, Insert at a given time) and played as one tween.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Lays tweens on one timeline. Append places a tween at the current duration, Join places it
    /// at the last insert's time, and duration grows to cover each one. Playing moves every child
    /// to its local time.
    /// </summary>
    public sealed class Sequence : Tween
    {
        struct Item
        {
            public float At;
            public Tween Tween;
        }

        readonly List<Item> m_Items = new List<Item>();
        float m_LastAt;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(m_LastAt, t);
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || started)
            {
                return this;
            }
            TweenManager.Remove(t);
            t.sequenceParent = this;
            t.elapsed = 0f;
            m_Items.Add(new Item { At = atPosition, Tween = t });
            m_LastAt = atPosition;
            duration = Math.Max(duration, atPosition + t.Span);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void ApplyPosition(float position, bool callbacks)
        {
            for (int i = 0; i < m_Items.Count; ++i)
            {
                Tween t = m_Items[i].Tween;
                float local = position - m_Items[i].At;
                if (t.active && local >= 0f)
                {
                    t.GotoTime(local, callbacks);
                }
            }
        }

        internal override void Rewind()
        {
            for (int i = m_Items.Count - 1; i >= 0; --i)
            {
                m_Items[i].Tween.ResetForLoop();
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (Item item in m_Items)
            {
                item.Tween.Deactivate();
            }
        }
    }
}
