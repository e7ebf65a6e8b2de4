// Stand-in for DOTween (DG.Tweening), the tweening plug-in. Not the real plug-in: a plain .NET
// replacement written from the game's calls. Tweens and sequences run on the engine stand-in's clock
// (Engine.OnUpdate, OnLateUpdate, OnFixedUpdate): after their delay and duration the target holds
// the end value, and the callbacks run in DOTween's order (OnStart, then OnComplete). Nothing is
// drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear = 1, InSine, OutSine, InOutSine, OutQuad = 6,
        InQuart = 11, OutQuart, OutQuint = 15,
        InOutElastic = 25, OutBack = 27, OutBounce = 30, InOutBounce
    }

    public enum UpdateType { Normal, Late, Fixed }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Full3D = 1 }

    /// <summary>A tween or a sequence: its timeline (delay, duration, loops) and its callbacks.</summary>
    public abstract class Tween
    {
        internal float m_Delay, m_Duration, m_ElapsedDelay, m_Position, m_Elapsed;
        internal int m_Loops = 1, m_CompletedLoops;
        internal Ease m_Ease = Ease.OutQuad;
        internal UpdateType m_UpdateType;
        internal bool m_Independent, m_Relative, m_Started, m_Complete;
        internal bool m_Active = true, m_Playing = true;
        internal Sequence m_Sequence;
        internal UnityEngine.Object m_Target;
        internal TweenCallback m_OnStart, m_OnComplete;

        internal Tween() { TweenManager.Add(this); }

        /// <summary>The whole length of the tween, its loops included (one loop when they are infinite).</summary>
        internal float FullDuration { get { return m_Duration * Math.Max(1, m_Loops); } }

        /// <summary>Reads the start values, the first time the tween starts.</summary>
        internal virtual void Startup() { }

        /// <summary>Applies the tween at a position inside the given loop.</summary>
        internal abstract void Render(float position, int loop);

        /// <summary>Goes back to the start of the first loop (a sequence restarting its loop does this to its tweens).</summary>
        internal virtual void Rewind()
        {
            if (m_Started) Render(0f, 0);
            ResetTimeline();
        }

        internal void ResetTimeline()
        {
            m_Position = m_Elapsed = 0f;
            m_CompletedLoops = 0;
            m_Complete = false;
        }

        /// <summary>Called by the manager each step: the delay first, then the timeline.</summary>
        internal void Update(float dt)
        {
            if (m_ElapsedDelay < m_Delay)
            {
                m_ElapsedDelay += dt;
                if (m_ElapsedDelay < m_Delay) return;
                dt = m_ElapsedDelay - m_Delay;
            }
            Advance(dt, true);
        }

        /// <summary>Moves the timeline on by dt, going through loop ends, and raises the callbacks.</summary>
        internal void Advance(float dt, bool callbacks)
        {
            if (m_Complete || !m_Active) return;
            if (!m_Started)
            {
                m_Started = true;
                Startup();
                if (callbacks) Fire(m_OnStart);
            }
            m_Elapsed += dt;
            m_Position += dt;
            while (true)
            {
                if (m_Position < m_Duration)
                {
                    Render(m_Position, m_CompletedLoops);
                    break;
                }
                Render(m_Duration, m_CompletedLoops);
                m_CompletedLoops++;
                if (m_Loops >= 0 && m_CompletedLoops >= m_Loops)
                {
                    m_Complete = true;
                    break;
                }
                m_Position = m_Duration > 0 ? m_Position - m_Duration : 0f;
                BeginLoop();
                if (m_Duration <= 0) break;
            }
            if (m_Complete)
            {
                Fire(m_OnComplete);
                if (m_Sequence == null) m_Active = false;
            }
        }

        internal virtual void BeginLoop() { }

        /// <summary>To the end at once, as TweenExtensions.Complete does: no OnStart.</summary>
        internal void CompleteNow()
        {
            if (!m_Active || m_Complete || m_Loops < 0) return;
            m_ElapsedDelay = m_Delay;
            Advance(FullDuration - m_Elapsed, false);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>A tween of one value, from its value at the start to the end value.</summary>
    public abstract class Tweener : Tween
    {
        internal Action m_Startup;
        internal Action<float> m_Apply;

        internal override void Startup() { m_Startup?.Invoke(); }

        internal override void Render(float position, int loop)
        {
            float p = m_Duration > 0 ? Math.Min(1f, position / m_Duration) : 1f;
            m_Apply(Easing.Evaluate(m_Ease, p));
        }
    }

    /// <summary>A timeline of tweens and callbacks, played as one tween.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<KeyValuePair<float, object>> m_Items = new List<KeyValuePair<float, object>>();
        float m_LastPosition = -1f;

        internal Sequence() { m_Ease = Ease.Linear; }

        internal void Insert(float position, Tween tween)
        {
            TweenManager.Remove(tween);
            tween.m_Sequence = this;
            position += tween.m_Delay;
            tween.m_Delay = tween.m_ElapsedDelay = 0f;
            if (tween.m_Loops < 0) tween.m_Loops = 1;
            m_Items.Add(new KeyValuePair<float, object>(position, tween));
            m_Duration = Math.Max(m_Duration, position + tween.FullDuration);
        }

        internal void InsertCallback(float position, TweenCallback callback)
        {
            m_Items.Add(new KeyValuePair<float, object>(position, callback));
            m_Duration = Math.Max(m_Duration, position);
        }

        internal override void Render(float position, int loop)
        {
            foreach (var item in m_Items)
            {
                if (item.Value is Tween tween)
                {
                    if (position < item.Key || tween.m_Complete) continue;
                    float local = Math.Min(position, item.Key + tween.FullDuration) - item.Key;
                    tween.Advance(Math.Max(0f, local - tween.m_Elapsed), true);
                }
                else if (item.Key > m_LastPosition && item.Key <= position)
                {
                    Fire((TweenCallback)item.Value);
                }
            }
            m_LastPosition = position;
        }

        /// <summary>A new loop starts from the beginning: the tweens go back to their start values, last first.</summary>
        internal override void BeginLoop()
        {
            for (int i = m_Items.Count - 1; i >= 0; i--)
                if (m_Items[i].Value is Tween tween) tween.Rewind();
            m_LastPosition = -1f;
        }

        internal override void Rewind()
        {
            BeginLoop();
            ResetTimeline();
        }
    }

    /// <summary>Runs the playing tweens on the engine stand-in's clock.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static bool s_Hooked;

        internal static void Add(Tween tween)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.OnUpdate += () => Step(UpdateType.Normal);
                Engine.OnLateUpdate += () => Step(UpdateType.Late);
                Engine.OnFixedUpdate += () => Step(UpdateType.Fixed);
                Engine.OnReset += Clear;
            }
            s_Tweens.Add(tween);
        }

        internal static void Remove(Tween tween) { s_Tweens.Remove(tween); }

        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            int count = 0;
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.m_Active || !ReferenceEquals(t.m_Target, target)) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }

        internal static void Clear()
        {
            foreach (var t in s_Tweens) t.m_Active = false;
            s_Tweens.Clear();
        }

        static void Step(UpdateType type)
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.m_Active) { s_Tweens.Remove(t); continue; }
                if (t.m_UpdateType != type || !t.m_Playing) continue;
                if (!ReferenceEquals(t.m_Target, null) && t.m_Target == null)
                {
                    // The target was destroyed: DOTween's safe mode kills the tween.
                    t.m_Active = false;
                    continue;
                }
                float dt = type == UpdateType.Fixed ? Time.fixedDeltaTime : t.m_Independent ? Time.unscaledDeltaTime : Time.deltaTime;
                try { t.Update(dt); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.m_Active = false;
                }
                if (!t.m_Active) s_Tweens.Remove(t);
            }
        }
    }

    /// <summary>The easing curves: In is given per family; Out and InOut are made from it.</summary>
    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease < Ease.InSine || ease > Ease.InOutBounce) return t;
            int family = (ease - Ease.InSine) / 3, kind = (ease - Ease.InSine) % 3;
            if (kind == 0) return In(family, t);
            if (kind == 1) return 1f - In(family, 1f - t);
            return t < 0.5f ? In(family, t * 2f) / 2f : 1f - In(family, 2f - t * 2f) / 2f;
        }

        static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: case 2: case 3: case 4: return (float)Math.Pow(t, family + 1);
                case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * t - 10);
                case 6: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case 7: return t <= 0f || t >= 1f ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * 2 * Math.PI / 3));
                case 8: return t * t * (2.70158f * t - 1.70158f);
                default: return 1f - OutBounce(1f - t);
            }
        }

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5 / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore() { }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct ColorOptions { }
    public struct VectorOptions { }
    public struct QuaternionOptions { }
    public struct RectOptions { }
    public struct NoOptions { }
}
