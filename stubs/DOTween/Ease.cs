// Stand-in for DOTween's Ease and its ease equations (EaseManager), plus RotateMode.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutQuad,
        OutSine,
        OutCubic,
        InOutQuint,
        OutCirc,
        InElastic,
        OutElastic,
        InBack,
        OutFlash,
        InOutFlash,
    }

    public enum RotateMode
    {
        /// <summary>The shortest way round to the end rotation.</summary>
        Fast,
    }

    static class EaseManager
    {
        const float TwoPi = (float)(Math.PI * 2);

        /// <summary>
        /// The eased fraction (0 at the start, 1 at the end; overshoots allowed) at time in a span
        /// of duration. Back: overshoot is how far it pulls back. Elastic: amplitude and period
        /// (0 means 0.3 of the span). Flash: overshoot is the number of half flashes between start
        /// and end value (an even count ends at the start), period how fast the flashes die out
        /// (0: they don't).
        /// </summary>
        public static float Evaluate(Ease ease, float time, float duration, float overshootOrAmplitude, float period)
        {
            float t = time / duration;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutCubic:
                    t -= 1;
                    return t * t * t + 1;
                case Ease.InOutQuint:
                    if (t < 0.5f)
                    {
                        return 16 * t * t * t * t * t;
                    }
                    t -= 1;
                    return 1 + 16 * t * t * t * t * t;
                case Ease.OutCirc:
                    t -= 1;
                    return (float)Math.Sqrt(1 - t * t);
                case Ease.InBack:
                    return t * t * ((overshootOrAmplitude + 1) * t - overshootOrAmplitude);
                case Ease.InElastic:
                    return Elastic(t, duration, overshootOrAmplitude, period, false);
                case Ease.OutElastic:
                    return Elastic(t, duration, overshootOrAmplitude, period, true);
                case Ease.OutFlash:
                    return Flash(1 - (1 - t) * (1 - t), overshootOrAmplitude, period);
                case Ease.InOutFlash:
                    return Flash(t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t), overshootOrAmplitude, period);
                default:
                    return -t * (t - 2);
            }
        }

        // A sine wave: out swings past 1 and settles on it, in swings about 0 and leaves for 1.
        static float Elastic(float t, float duration, float amplitude, float period, bool isOut)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            float p = period == 0f ? duration * 0.3f : period;
            float a = amplitude;
            float s;
            if (a < 1f)
            {
                a = 1f;
                s = p / 4;
            }
            else
            {
                s = p / TwoPi * (float)Math.Asin(1 / a);
            }
            if (isOut)
            {
                return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * duration - s) * TwoPi / p) + 1;
            }
            t -= 1;
            return -(a * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t * duration - s) * TwoPi / p));
        }

        static float Flash(float t, float halfFlashes, float decay)
        {
            float n = Math.Max(1f, (float)Math.Round(halfFlashes));
            float wave = (1 - (float)Math.Cos(Math.PI * n * t)) / 2;
            if (decay == 0f)
            {
                return wave;
            }
            // Dying flashes: the swing narrows towards the value the flashes end on.
            float end = (1 - (float)Math.Cos(Math.PI * n)) / 2;
            return end + (wave - end) * (float)Math.Pow(1 - t, decay);
        }
    }
}
