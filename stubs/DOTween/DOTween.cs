// Stand-in for DG.Tweening (DOTween package): tweens that move, turn, scale and fade their target
// frame by frame, with eases, loops and completion callbacks. As the project's DOTween setting had
// it, a tween runs on unscaled time unless SetUpdate(false) asks for the time scale.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore(UnityEngine.Object target, Func<Action<float>> begin) : base(target, begin) { }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, InCirc, OutCirc }

    public enum AxisConstraint { None, X, Y, Z, W }

    public abstract class Tween
    {
        internal readonly UnityEngine.Object target;
        readonly Func<Action<float>> begin;
        Action<float> apply;
        internal float duration;
        internal Func<float> distance;
        float elapsed;
        int loopsDone;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool speedBased;
        internal bool independentUpdate = true;
        internal TweenCallback onComplete;
        internal bool active = true;

        internal Tween(UnityEngine.Object target, Func<Action<float>> begin)
        {
            this.target = target;
            this.begin = begin;
            DOTween.tweens.Add(this);
        }

        // Returns false once the tween has ended.
        internal bool Update(float dt)
        {
            if (!active || !target) return false;
            if (apply == null)
            {
                // Only the move tweens set distance, so SetSpeedBased works here for DOMove and
                // DOMoveY alone, while DOTween also allows speed-based timing on its other tweens.
                if (speedBased) duration = distance() / duration;
                apply = begin();
            }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            apply(Evaluate(ease, t));
            if (t < 1) return true;
            if (loops < 0 || ++loopsDone < loops)
            {
                elapsed -= duration;
                return true;
            }
            active = false;
            onComplete?.Invoke();
            return false;
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, Func<Action<float>> begin) : base(target, begin) { }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (!tween.Update(tween.independentUpdate ? Time.unscaledDeltaTime : deltaTime)) tweens.Remove(tween);
            }
        }

        internal static void KillAll() => tweens.Clear();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            t.speedBased = isSpeedBased;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// The complete argument is ignored in this stub; DOTween's Kill(true) first jumps the
        /// tween to its end value and fires its OnComplete.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            t.active = false;
            DOTween.tweens.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> Move(Transform target, Func<Vector3, Vector3> end, float duration)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> tween = null;
            tween = new TweenerCore<Vector3, Vector3, VectorOptions>(target, () =>
            {
                Vector3 from = target.position, to = end(from);
                return t => target.position = Vector3.Lerp(from, to, t);
            });
            tween.duration = duration;
            tween.distance = () => Vector3.Distance(target.position, end(target.position));
            return tween;
        }

        /// <summary>
        /// snapping is ignored here and in DOMoveY and DOAnchorPos3DX; DOTween rounds the tweened
        /// values to whole numbers when it is true.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Move(target, from => endValue, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Move(target, from => new Vector3(from.x, endValue, from.z), duration);
        }

        static Tweener Turn(Transform target, Func<Quaternion> end, float duration)
        {
            return new Tweener(target, () =>
            {
                Quaternion from = target.rotation, to = end();
                return t => target.rotation = Quaternion.Slerp(from, to, t);
            }) { duration = duration };
        }

        /// <summary>
        /// Only AxisConstraint.Y is honoured here; DOTween also applies the X and Z constraints.
        /// </summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None)
        {
            return Turn(target, () =>
            {
                Vector3 direction = towards - target.position;
                if (axisConstraint == AxisConstraint.Y) direction.y = 0;
                return Quaternion.LookRotation(direction);
            }, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Turn(target, () => Quaternion.Euler(endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = Vector3.Lerp(from, endValue, t);
            }) { duration = duration };
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        // Shakes the scale around its start value, dying out by the end of the tween.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // elasticity is ignored in this stub, while DOTween uses it to set how far the scale
            // swings back past its start value.
            return new Tweener(target, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = from + punch * ((float)Math.Sin(t * Math.PI * Math.Max(1, vibrato)) * (1 - t));
            }) { duration = duration, ease = Ease.Linear };
        }

        public static Tweener DOAnchorPos3DX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, () =>
            {
                Vector3 from = target.anchoredPosition3D;
                return t => target.anchoredPosition3D = new Vector3(Mathf.Lerp(from.x, endValue, t), from.y, from.z);
            }) { duration = duration };
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, () =>
            {
                float from = target.alpha;
                return t => target.alpha = Mathf.Lerp(from, endValue, t);
            }) { duration = duration };
        }
    }
}
