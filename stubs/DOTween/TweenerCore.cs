// Stand-in for DOTween's DG.Tweening.Core: TweenerCore<T>, the tweener of one value of type T read
// through a getter and written through a setter (DOGetter/DOSetter), from its value at start to an
// end value.
using System;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> m_Getter;
        readonly DOSetter<T> m_Setter;
        readonly Func<T, T, float, T> m_Lerp;
        internal T startValue;
        internal T endValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_Lerp = lerp;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override void Startup()
        {
            startValue = m_Getter();
        }

        internal override void ApplyPosition(float position, bool callbacks)
        {
            float t = duration <= 0f ? 1f : EaseManager.Evaluate(ease, position, duration, overshootOrAmplitude, period);
            m_Setter(m_Lerp(startValue, endValue, t));
        }

        internal override void Rewind()
        {
            m_Setter(startValue);
        }
    }
}
