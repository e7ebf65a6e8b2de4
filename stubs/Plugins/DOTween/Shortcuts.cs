// Stand-in for DOTween (DG.Tweening): the DO* shortcut extensions that the game calls on Transform,
// Camera, Image, Text, SpriteRenderer and TextMesh. Not the real plug-in; written from the game's
// calls. Each tween has its component as target and is killed when that is destroyed. Shakes and
// punches end where they started; a path goes through its waypoints in straight lines.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Fixed seed, so the shake offsets come out the same on every run, unlike DOTween, which
        /// draws them from Unity's random generator.
        /// </summary>
        static readonly System.Random s_Random = new System.Random(1234);

        static TweenerCore<Vector3, Vector3, VectorOptions> V3(UnityEngine.Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweens.Make<Vector3, VectorOptions>(target, getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b);
        }

        static TweenerCore<Color, Color, ColorOptions> Fade(UnityEngine.Object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = DOTween.ToAlpha(getter, setter, endValue, duration);
            t.m_Target = target;
            return t;
        }

        // ---- Transform ---------------------------------------------------------------------

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // Snapping is ignored here, while DOTween rounds the tweened values to whole numbers
            // when it is true.
            return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions> { m_Duration = duration, m_Target = target };
            float start = 0f, end = endValue;
            t.m_Startup = () =>
            {
                start = target.localPosition.y;
                end = t.m_Relative ? start + endValue : endValue;
            };
            t.m_Apply = e =>
            {
                var p = target.localPosition;
                p.y = start + (end - start) * e;
                target.localPosition = p;
            };
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Euler angles are tweened; without SetRelative each axis takes the shorter way round.</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions> { m_Duration = duration, m_Target = target };
            Vector3 start = Vector3.zero, end = endValue;
            t.m_Startup = () =>
            {
                start = target.localEulerAngles;
                if (t.m_Relative) end = start + endValue;
                else end = new Vector3(start.x + Mathf.DeltaAngle(start.x, endValue.x), start.y + Mathf.DeltaAngle(start.y, endValue.y), start.z + Mathf.DeltaAngle(start.z, endValue.z));
            };
            t.m_Apply = e => target.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(start, end, e));
            return t;
        }

        /// <summary>Moves by the given amount, adding only its own change each step, so several such tweens add up.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 applied = Vector3.zero;
            return Tweens.Custom(target, duration, null, e =>
            {
                Vector3 now = byValue * e;
                target.localPosition += now - applied;
                applied = now;
            });
        }

        /// <summary>Moves the position through the waypoints, starting from where the transform is.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D)
        {
            // PathType and PathMode are ignored, so a CatmullRom path still runs in straight
            // lines, unlike DOTween, which curves through the waypoints.
            var t = new TweenerCore<Vector3, Vector3[], VectorOptions> { m_Duration = duration, m_Target = target };
            Vector3[] points = null;
            float[] lengths = null;
            t.m_Startup = () =>
            {
                points = new Vector3[path.Length + 1];
                points[0] = target.position;
                Array.Copy(path, 0, points, 1, path.Length);
                lengths = new float[points.Length];
                for (int i = 1; i < points.Length; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
            };
            t.m_Apply = e =>
            {
                float total = lengths[lengths.Length - 1], at = total * Mathf.Clamp01(e);
                int i = 1;
                while (i < points.Length - 1 && lengths[i] < at) i++;
                if (points.Length == 1) { target.position = points[0]; return; }
                float segment = lengths[i] - lengths[i - 1];
                target.position = Vector3.LerpUnclamped(points[i - 1], points[i], segment > 0 ? (at - lengths[i - 1]) / segment : 1f);
            };
            return t;
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return DOShakePosition(target, duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 origin = Vector3.zero;
            return Shake(target, duration, strength, vibrato, fadeOut, () => origin = target.localPosition, offset => target.localPosition = origin + offset);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion origin = Quaternion.identity;
            return Shake(target, duration, strength, vibrato, fadeOut, () => origin = target.localRotation, offset => target.localRotation = origin * Quaternion.Euler(offset));
        }

        /// <summary>Swings the scale by punch, back and forth vibrato times, ending at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 origin = Vector3.zero;
            // Elasticity is ignored in this stub; DOTween uses it to set how far the swing goes
            // back past the start scale.
            return Tweens.Custom(target, duration, () => origin = target.localScale,
                e => target.localScale = e >= 1f ? origin : origin + punch * ((float)Math.Sin(e * Math.Max(1, vibrato) * Math.PI) * (1f - e)));
        }

        // ---- Camera ------------------------------------------------------------------------

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var tween = DOShakePosition(target.transform, duration, strength, vibrato, randomness, false, fadeOut);
            tween.m_Target = target;
            return tween;
        }

        // ---- colours -----------------------------------------------------------------------

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TextMesh target, float endValue, float duration)
        {
            return Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Kills every tween whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        // ---- helpers -----------------------------------------------------------------------

        /// <summary>Random offsets within strength, changing vibrato times over the tween, fading out if asked; none at the end.</summary>
        static Tweener Shake(UnityEngine.Object target, float duration, Vector3 strength, int vibrato, bool fadeOut, Action startup, Action<Vector3> apply)
        {
            // Randomness is ignored here, since each offset is drawn on its own, unlike DOTween,
            // which uses it to limit how far each shake's direction turns from the last.
            int count = Math.Max(1, vibrato);
            var offsets = new Vector3[count];
            for (int i = 0; i < count; i++)
                offsets[i] = new Vector3(Next() * strength.x, Next() * strength.y, Next() * strength.z);
            return Tweens.Custom(target, duration, startup, e =>
            {
                if (e >= 1f || e <= 0f) { apply(Vector3.zero); return; }
                apply(offsets[Math.Min(count - 1, (int)(e * count))] * (fadeOut ? 1f - e : 1f));
            });
        }

        static float Next() { lock (s_Random) return (float)(s_Random.NextDouble() * 2 - 1); }
    }
}
