// Stand-in for the DOTween plug-in: tweens that move, rotate and scale transforms over the
// engine's virtual time, and DOTweenAnimation, a designed panel animation that scales its
// object between zero (backwards end) and one (forward end).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public class Tween
    {
        internal Transform target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool backwards, begun;
        internal Action begin;
        internal Action<float> apply;

        internal bool Step(float dt)
        {
            if (target == null) return false;
            if (delay > 0) { delay -= dt; if (delay > 0) return true; dt = -delay; delay = 0; }
            if (!begun) { begun = true; begin?.Invoke(); }
            elapsed = Mathf.Clamp(elapsed + (backwards ? -dt : dt), 0, duration);
            apply(Eval(ease, duration <= 0 ? 1 : elapsed / duration));
            return backwards ? elapsed > 0 : elapsed < duration;
        }

        internal static float Eval(Ease e, float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - (-2 * t + 2) * (-2 * t + 2) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.OutBack: return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                // Unset, OutQuad and InOutBack all get this OutQuad curve here, whereas DOTween
                // gives InOutBack its own overshooting curve.
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        public void PlayForward() => backwards = false;
        public void PlayBackwards() => backwards = true;
        public void Kill() => DOTween.tweens.Remove(this);
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static GameObject driver;

        internal static Tweener To(Transform target, float duration, Action begin, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            if (driver == null)
            {
                driver = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(driver);
                driver.AddComponent<Driver>();
            }
            return t;
        }

        class Driver : MonoBehaviour
        {
            void Update()
            {
                foreach (var t in tweens.ToList())
                    if (!t.Step(Time.deltaTime)) tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        /// <summary>
        /// snapping is ignored here and positions are never rounded, whereas DOTween rounds them to
        /// whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return DOTween.To(t, duration, () => from = t.position, k => t.position = Lerp(from, endValue, k));
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return DOTween.To(t, duration, () => from = t.localPosition, k => t.localPosition = Lerp(from, endValue, k));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.To(t, duration, () => from = t.localScale, k => t.localScale = Lerp(from, endValue, k));
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, endValue, duration, mode, false);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, endValue, duration, mode, true);

        /// <summary>Add modes turn by the given angles from where the rotation starts; the others turn to them.</summary>
        static Tweener Rotate(Transform t, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            Quaternion from = Quaternion.identity;
            Vector3 fromEuler = Vector3.zero;
            return DOTween.To(t, duration, () => { from = local ? t.localRotation : t.rotation; fromEuler = from.eulerAngles; }, k =>
            {
                Quaternion q;
                if (mode == RotateMode.LocalAxisAdd) q = from * Quaternion.Euler(endValue * k);
                else if (mode == RotateMode.WorldAxisAdd) q = Quaternion.Euler(endValue * k) * from;
                else q = Quaternion.Euler(Lerp(fromEuler, mode == RotateMode.Fast ? Nearest(fromEuler, endValue) : endValue, k));
                if (local) t.localRotation = q; else t.rotation = q;
            });
        }

        static Vector3 Nearest(Vector3 from, Vector3 to) => new Vector3(Near(from.x, to.x), Near(from.y, to.y), Near(from.z, to.z));
        static float Near(float a, float b)
        {
            float d = (b - a) % 360;
            if (d > 180) d -= 360;
            if (d < -180) d += 360;
            return a + d;
        }

        /// <summary>Plays the tweens of this target forward.</summary>
        public static int DOPlayForward(this Component target) => Each(target, t => t.PlayForward());
        /// <summary>Plays the tweens of this target backwards.</summary>
        public static int DOPlayBackwards(this Component target) => Each(target, t => t.PlayBackwards());

        static int Each(Component target, Action<Tween> act)
        {
            var list = DOTween.tweens.Where(t => t.target == target.transform).ToList();
            list.ForEach(act);
            return list.Count;
        }
    }

    /// <summary>A designed panel animation: forward scales the object to one, backwards to zero.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 0.3f;
        [NonSerialized] Tweener tween;

        public void DOPlayForward() => Play(Vector3.one);
        public void DOPlayBackwards() => Play(Vector3.zero);

        void Play(Vector3 end)
        {
            tween?.Kill();
            tween = transform.DOScale(end, duration).SetEase(Ease.Linear);
        }
    }
}
