// Stand-in for DOTween (DG.Tweening): DOTween's static entry, the settings chained on a tween
// (TweenSettingsExtensions) and the controls (TweenExtensions). Not the real plug-in; written from
// the game's calls.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweens.Make<float, FloatOptions>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Tweens.Make<int, NoOptions>(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweens.Make<Vector2, VectorOptions>(null, getter, setter, endValue, duration, Vector2.LerpUnclamped, (a, b) => a + b);
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweens.Make<Color, ColorOptions>(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static TweenerCore<Rect, Rect, RectOptions> To(DOGetter<Rect> getter, DOSetter<Rect> setter, Rect endValue, float duration)
        {
            return Tweens.Make<Rect, RectOptions>(null, getter, setter, endValue, duration, (a, b, t) => new Rect(
                a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.width + (b.width - a.width) * t, a.height + (b.height - a.height) * t), null);
        }

        /// <summary>Tweens the alpha only: each step reads the colour and writes it back with the new alpha.</summary>
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = new TweenerCore<Color, Color, ColorOptions> { m_Duration = duration };
            float start = 0f, end = endValue;
            t.m_Startup = () =>
            {
                start = getter().a;
                end = t.m_Relative ? start + endValue : endValue;
            };
            t.m_Apply = e =>
            {
                var c = getter();
                c.a = start + (end - start) * e;
                setter(c);
            };
            return t;
        }

        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>Kills every tween; none of their callbacks run.</summary>
        public static void Clear() { TweenManager.Clear(); }

        /// <summary>Nothing to reserve on the stand-in.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }
    }

    /// <summary>The stand-in's tween factory: a tweener between the value at start-up and the end value.</summary>
    internal static class Tweens
    {
        internal static TweenerCore<T, T, TOptions> Make<T, TOptions>(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T endValue,
            float duration, Func<T, T, float, T> lerp, Func<T, T, T> add) where TOptions : struct
        {
            var t = new TweenerCore<T, T, TOptions> { m_Duration = duration, m_Target = target };
            T start = default(T), end = endValue;
            t.m_Startup = () =>
            {
                start = getter();
                end = t.m_Relative && add != null ? add(start, endValue) : endValue;
            };
            t.m_Apply = e => setter(lerp(start, end, e));
            return t;
        }

        /// <summary>A tweener whose start-up and step are given (shakes, paths, blendable moves).</summary>
        internal static Tweener Custom(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            return new TweenerCore<Vector3, Vector3, VectorOptions> { m_Duration = duration, m_Target = target, m_Startup = startup, m_Apply = apply };
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.m_Relative = true; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { t.m_Relative = isRelative; return t; }

        /// <summary>true: the tween runs on unscaled time (it goes on while Time.timeScale is 0).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_Independent = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween { t.m_UpdateType = updateType; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }

        /// <summary>Adds the tween at the end of the sequence; from then on the sequence drives it.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (t == null || !t.m_Active || t.m_Sequence != null) return s;
            s.Insert(s.m_Duration, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.m_Duration += interval;
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (callback != null) s.InsertCallback(s.m_Duration, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete, it first goes to its end.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.m_Active) return;
            if (complete) t.CompleteNow();
            t.m_Active = false;
        }

        /// <summary>Goes to the end at once and raises OnComplete; no effect on infinite loops.</summary>
        public static void Complete(this Tween t)
        {
            if (t != null) t.CompleteNow();
        }

        /// <summary>Back to the start, the tweens of a sequence going back to their start values.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.m_Active) return;
            t.Rewind();
            if (includeDelay) t.m_ElapsedDelay = 0f;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.m_Playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null) t.m_Playing = true;
            return t;
        }

        public static bool IsActive(this Tween t) { return t != null && t.m_Active; }
        public static bool IsPlaying(this Tween t) { return t != null && t.m_Active && t.m_Playing && !t.m_Complete; }

        /// <summary>For coroutines: waits until the tween is complete or killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitForCompletionInstruction(t); }

        sealed class WaitForCompletionInstruction : CustomYieldInstruction
        {
            readonly Tween m_Tween;
            public WaitForCompletionInstruction(Tween t) { m_Tween = t; }
            public override bool keepWaiting { get { return m_Tween != null && m_Tween.m_Active && !m_Tween.m_Complete; } }
        }
    }
}
