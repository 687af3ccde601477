// Stand-in for the DOTween plug-in (DG.Tweening): tweens that really move, scale and fade their
// targets over frames in scaled time, with eases, delays, yoyo/restart loops, OnComplete, and
// sequences. Written from the game's calls; the Unity stand-in ticks it once a frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InQuad, OutQuad, InBack, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum PathType { Linear, CatmullRom }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed, inSequence;

        internal abstract float Duration { get; }
        internal abstract void Apply(float position);
        internal virtual void Begin() { }

        /// <summary>Advances by dt; returns the time left over once complete, or -1 while running.</summary>
        internal virtual float Advance(float dt)
        {
            if (!ReferenceEquals(target, null) && target == null) { killed = true; return -1; }
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return -1;
                dt = -delay;
            }
            if (elapsed == 0) Begin();
            elapsed += dt;
            // SetLoops(-1) counts as a single loop here, because loops below 1 are raised to 1;
            // DOTween itself loops forever on -1.
            float total = Duration * Math.Max(1, loops);
            float t = Math.Min(elapsed, total);
            int loop = Duration <= 0 ? 0 : Math.Min((int)(t / Duration), Math.Max(1, loops) - 1);
            float local = Duration <= 0 ? 1 : Math.Min(1f, (t - loop * Duration) / Duration);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = 1 - local;
            Apply(Eval(ease, local));
            if (elapsed < total) return -1;
            onComplete?.Invoke();
            return elapsed - total;
        }

        internal static float Eval(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        readonly float mDuration;
        readonly Func<object> mGetStart;
        readonly Action<object, float> mApply;
        object mStart;

        internal Tweener(UnityEngine.Object target, float duration, Func<object> getStart, Action<object, float> apply)
        {
            this.target = target;
            mDuration = duration;
            mGetStart = getStart;
            mApply = apply;
            DOTween.Add(this);
        }

        internal override float Duration { get { return mDuration; } }
        internal override void Begin() { mStart = mGetStart(); }
        internal override void Apply(float position) { mApply(mStart, position); }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> mItems = new List<Tween>();
        int mCurrent;

        internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

        internal override float Duration
        {
            get { float d = 0; foreach (var t in mItems) d += t.delay + t.Duration * Math.Max(1, t.loops); return d; }
        }

        public Sequence Append(Tween t)
        {
            t.inSequence = true;
            mItems.Add(t);
            return this;
        }

        /// <summary>
        /// Play does nothing; the sequence runs from its first tick anyway, just as DOTween's
        /// default autoplay would start it.
        /// </summary>
        public Sequence Play() { return this; }

        /// <summary>
        /// Apply ignores the position, so an ease set on a sequence has no effect here, unlike
        /// DOTween, which eases the whole sequence.
        /// </summary>
        internal override void Apply(float position) { }

        internal override float Advance(float dt)
        {
            while (mCurrent < mItems.Count)
            {
                var left = mItems[mCurrent].Advance(dt);
                if (left < 0) return -1;
                dt = left;
                mCurrent++;
            }
            onComplete?.Invoke();
            return dt;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> sTweens = new List<Tween>();

        public static Sequence Sequence() { return new Sequence(); }

        internal static void Add(Tween t) { sTweens.Add(t); }

        internal static void Tick(float dt)
        {
            foreach (var t in sTweens.ToArray())
            {
                if (t.inSequence) { sTweens.Remove(t); continue; }
                bool done = t.killed || t.Advance(dt) >= 0 || t.killed;
                if (done) sTweens.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(object from, Vector3 to, float p) { return Vector3.Lerp((Vector3)from, to, p); }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return new Tweener(t, duration, () => t.position, (s, p) => t.position = Lerp(s, endValue, p));
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () => t.position.y, (s, p) =>
            {
                var pos = t.position;
                pos.y = (float)s + (endValue - (float)s) * p;
                t.position = pos;
            });
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () => t.localPosition.x, (s, p) =>
            {
                var pos = t.localPosition;
                pos.x = (float)s + (endValue - (float)s) * p;
                t.localPosition = pos;
            });
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return new Tweener(t, duration, () => t.localScale, (s, p) => t.localScale = Lerp(s, Vector3.one * endValue, p));
        }

        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType)
        {
            return new Tweener(t, duration, () => t.position, (s, p) => t.position = PathPoint((Vector3)s, path, pathType, p));
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return new Tweener(g, duration, () => g.color.a, (s, p) =>
            {
                var c = g.color;
                c.a = (float)s + (endValue - (float)s) * p;
                g.color = c;
            });
        }

        static Vector3 PathPoint(Vector3 start, Vector3[] path, PathType type, float p)
        {
            var points = new List<Vector3> { start };
            points.AddRange(path);
            int segments = points.Count - 1;
            if (segments <= 0) return start;
            float f = p * segments;
            int i = Math.Min((int)f, segments - 1);
            float u = f - i;
            if (type == PathType.Linear) return Vector3.Lerp(points[i], points[i + 1], u);
            var p0 = points[Math.Max(i - 1, 0)];
            var p1 = points[i];
            var p2 = points[i + 1];
            var p3 = points[Math.Min(i + 2, segments)];
            return 0.5f * (2 * p1 + (p2 - p0) * u + (2 * p0 - 5 * p1 + 4 * p2 - p3) * (u * u) + (3 * p1 - p0 - 3 * p2 + p3) * (u * u * u));
        }
    }
}
