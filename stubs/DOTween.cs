// Stand-in for the DOTween tweening plug-in (DG.Tweening): tweens of the called kinds interpolate each frame of the Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public enum Ease { Linear, OutSine, InOutSine, OutQuad, InBack, OutBack }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool relative, killed;
        internal TweenCallback onComplete;

        /// <summary>Moves the tween to t seconds into one loop.</summary>
        internal abstract void Goto(float t);

        /// <summary>Advances by dt; true once it has completed.</summary>
        internal bool Advance(float dt)
        {
            elapsed += dt;
            float t = elapsed - delay;
            if (t < 0) return false;
            if (loops > 0 && t >= duration * loops)
            {
                Goto(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : duration);
                return true;
            }
            if (duration <= 0) return false;
            int loop = (int)(t / duration);
            float inLoop = t - loop * duration;
            Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - inLoop : inLoop);
            return false;
        }

        internal void Complete()
        {
            killed = true;
            onComplete?.Invoke();
        }

        /// <summary>
        /// Play has an empty body in this stub. In DOTween it starts or resumes a paused tween;
        /// here every tween runs from creation and none can be paused.
        /// </summary>
        public void Play() { }
    }

    public class Tweener : Tween
    {
        internal Ease ease = Ease.OutQuad;
        internal Func<Action<float>> setup;
        Action<float> apply;

        internal override void Goto(float t)
        {
            if (apply == null) apply = setup();
            apply(Eases.Evaluate(ease, duration <= 0 ? 1 : t / duration));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> parts = new List<Tween>();

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            parts.Add(t);
            duration += t.delay + t.duration;
            return this;
        }

        internal override void Goto(float t)
        {
            float start = 0;
            foreach (var part in parts)
            {
                if (t < start) break;
                float local = Math.Min(t - start, part.delay + part.duration);
                if (!part.killed)
                {
                    part.elapsed = 0;
                    if (part.Advance(local)) part.Complete();
                }
                start += part.delay + part.duration;
            }
        }
    }

    static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                default: return t;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.target is UnityEngine.Object o && !o)
                {
                    tweens.Remove(t);
                    continue;
                }
                bool done;
                try
                {
                    done = t.Advance(dt);
                    if (done)
                    {
                        tweens.Remove(t);
                        t.Complete();
                    }
                }
                catch (Exception e)
                {
                    tweens.Remove(t);
                    Debug.LogException(e);
                }
            }
        }

        internal static void Clear() => tweens.Clear();

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tween = new Tweener { target = target, duration = duration };
            tween.setup = () =>
            {
                T from = getter(), to = tween.relative ? add(from, endValue) : endValue;
                return k => setter(k >= 1 ? to : lerp(from, to, k));
            };
            tweens.Add(tween);
            return tween;
        }

        internal static Tweener Make(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(target, getter, setter, endValue, duration, Mathf.Lerp, (a, b) => a + b);

        internal static Tweener Make(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Make(target, getter, setter, endValue, duration, Vector3.Lerp, (a, b) => a + b);

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Make(null, getter, setter, endValue, duration);

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Make(null, getter, setter, endValue, duration, Color.Lerp, (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));

        public static Tweener To(DOGetter<Rect> getter, DOSetter<Rect> setter, Rect endValue, float duration) =>
            Make(null, getter, setter, endValue, duration,
                (a, b, k) => new Rect(Mathf.Lerp(a.x, b.x, k), Mathf.Lerp(a.y, b.y, k), Mathf.Lerp(a.width, b.width, k), Mathf.Lerp(a.height, b.height, k)),
                (a, b) => new Rect(a.x + b.x, a.y + b.y, a.width + b.width, a.height + b.height));

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            tweens.Add(sequence);
            return sequence;
        }

        /// <summary>Kills the tweens of a target without completing them.</summary>
        public static int Kill(object target)
        {
            var found = tweens.Where(t => t.target == target).ToList();
            foreach (var t in found) t.killed = true;
            return found.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t is Tweener tweener) tweener.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 With(Vector3 v, int axis, float value)
        {
            if (axis == 0) v.x = value;
            else if (axis == 1) v.y = value;
            else v.z = value;
            return v;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        static Tweener Axis(Transform t, DOGetter<Vector3> getter, DOSetter<Vector3> setter, int axis, float endValue, float duration) =>
            DOTween.Make(t, () => Axis(getter(), axis), v => setter(With(getter(), axis, v)), endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => DOTween.Make(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) => Axis(t, () => t.localScale, v => t.localScale = v, 0, endValue, duration);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) => Axis(t, () => t.localScale, v => t.localScale = v, 1, endValue, duration);
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) => DOTween.Make(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) => Axis(t, () => t.position, v => t.position = v, 0, endValue, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) => DOTween.Make(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) => Axis(t, () => t.localPosition, v => t.localPosition = v, 0, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) => Axis(t, () => t.localPosition, v => t.localPosition = v, 1, endValue, duration);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) => DOTween.Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration);
        /// <summary>
        /// This stub tweens localPosition.y and ignores snapping. DOTween instead tweens the
        /// RectTransform's anchoredPosition.y and, when snapping is true, rounds to whole values.
        /// </summary>
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) => Axis(t, () => t.localPosition, v => t.localPosition = v, 1, endValue, duration);

        public static Tweener DOFade(this Image image, float endValue, float duration) =>
            DOTween.Make(image, () => image.color.a, a => image.color = new Color(image.color.r, image.color.g, image.color.b, a), endValue, duration);

        public static int DOKill(this Component target) => DOTween.Kill(target);
    }

    /// <summary>A tween set up in the Inspector: it moves its object by endValue (relative), looping, from Start.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public Vector3 endValueV3;
        public float duration = 1;
        public int loops = -1;
        public LoopType loopType = LoopType.Yoyo;
        [NonSerialized] Tween tween;

        void Start()
        {
            // This stub always moves localPosition by endValueV3, relative, with InOutSine.
            // DOTween's DOTweenAnimation takes its animation type, ease and relativity from the
            // Inspector.
            tween = transform.DOLocalMove(endValueV3, duration).SetRelative().SetLoops(loops, loopType).SetEase(Ease.InOutSine);
        }

        public void DOKill()
        {
            if (tween != null) tween.killed = true;
        }
    }
}
