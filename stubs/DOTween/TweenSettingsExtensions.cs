// Stand-in for DOTween's TweenSettingsExtensions: the chained settings of a tween (SetEase,
// SetDelay, SetLoops, SetId, OnStart, OnUpdate, OnComplete), each answering the tween itself.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <param name="overshoot">Back: how far it pulls back; Elastic: the amplitude; Flash: the number of half flashes</param>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshootOrAmplitude = overshoot;
            return t;
        }

        /// <param name="period">Elastic: the swing's period; Flash: how fast the flashes die out</param>
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            t.ease = ease;
            t.overshootOrAmplitude = amplitude;
            t.period = period;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started)
            {
                t.delay = delay;
            }
            return t;
        }

        /// <param name="loops">-1 for endless; each loop restarts from the start values</param>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (!t.started)
            {
                t.loops = loops == 0 ? 1 : loops;
            }
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
