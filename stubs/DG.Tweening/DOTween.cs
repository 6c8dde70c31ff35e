// Stand-in for DOTween (DG.Tweening, a tweening plug-in): tweens and sequences that really run over
// the stand-in engine's frames, with ease, loops, ids, independent update and OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these seven eases exist in this stub; DOTween has many more, such as Sine, Cubic,
    /// Elastic and Bounce.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InBack,
        OutBack
    }

    public abstract class Tween
    {
        internal object id;
        internal UnityEngine.Object target;
        internal bool independent;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool begun;
        internal bool finished;
        internal float elapsed;
        internal int loopsDone;

        internal abstract float Duration { get; }

        internal virtual void Begin()
        {
        }

        internal abstract void Apply(float time);

        internal virtual void Rewind()
        {
        }

        internal bool Alive
        {
            get { return !killed && (target is null || target); }
        }

        /// <summary>Advances a playing tween; true once it has completed all its loops.</summary>
        internal bool Step(float dt)
        {
            if (!begun)
            {
                begun = true;
                Begin();
            }
            elapsed += dt;
            while (elapsed >= Duration)
            {
                Apply(Duration);
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops)
                {
                    onComplete?.Invoke();
                    return true;
                }
                elapsed -= Duration;
                Rewind();
                if (Duration <= 0f)
                {
                    break;
                }
            }
            Apply(elapsed);
            return false;
        }

        internal static float Eased(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                case Ease.InQuad:
                    return p * p;
                case Ease.InOutQuad:
                    return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
                case Ease.InBack:
                    return p * p * (2.70158f * p - 1.70158f);
                case Ease.OutBack:
                    p -= 1f;
                    return p * p * (2.70158f * p + 1.70158f) + 1f;
                default:
                    return 1f - (1f - p) * (1f - p);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tween of one value from where it is when the tween starts to an end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        Func<T> get;
        Action<T> set;
        Func<T, T, float, T> lerp;
        T start;
        T end;
        float duration;

        internal ValueTweener(UnityEngine.Object target, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T end, float duration)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.lerp = lerp;
            this.end = end;
            this.duration = duration;
        }

        internal override float Duration
        {
            get { return duration; }
        }

        internal override void Begin()
        {
            start = get();
        }

        internal override void Apply(float time)
        {
            if (target)
            {
                set(lerp(start, end, duration > 0f ? Eased(ease, Mathf.Clamp01(time / duration)) : 1f));
            }
        }
    }

    /// <summary>Appended tweens play one after another; each fires its own OnComplete when it ends.</summary>
    public sealed class Sequence : Tween
    {
        List<Tween> items = new List<Tween>();

        internal override float Duration
        {
            get { return items.Sum(t => t.Duration); }
        }

        internal void Add(Tween t)
        {
            DOTween.Remove(t);
            items.Add(t);
        }

        /// <summary>
        /// A sequence's own ease is never read here, so SetEase on a Sequence has no effect; in
        /// DOTween it eases the whole sequence timeline.
        /// </summary>
        internal override void Apply(float time)
        {
            float at = 0f;
            foreach (var t in items)
            {
                if (time < at)
                {
                    break;
                }
                if (!t.begun)
                {
                    t.begun = true;
                    t.Begin();
                }
                if (!t.finished && t.Alive)
                {
                    t.Apply(Math.Min(time - at, t.Duration));
                    if (time >= at + t.Duration)
                    {
                        t.finished = true;
                        t.onComplete?.Invoke();
                    }
                }
                at += t.Duration;
            }
        }

        internal override void Rewind()
        {
            foreach (var t in items)
            {
                t.finished = false;
            }
        }
    }

    public static class DOTween
    {
        static List<Tween> playing = new List<Tween>();
        static bool hooked;

        internal static T Play<T>(T t) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                Engine.Ticked += Update;
            }
            playing.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            playing.Remove(t);
        }

        static void Update(float dt, float unscaledDt)
        {
            foreach (var t in playing.ToArray())
            {
                if (!t.Alive || t.Step(t.independent ? unscaledDt : dt))
                {
                    playing.Remove(t);
                }
            }
        }

        public static Sequence Sequence()
        {
            return Play(new Sequence());
        }

        /// <summary>Kills the tweens whose id or target is targetOrId; the number killed.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var hit = playing.Where(t => Equals(t.id, targetOrId) || t.target is object && ReferenceEquals(t.target, targetOrId)).ToArray();
            foreach (var t in hit)
            {
                if (complete)
                {
                    t.Apply(t.Duration);
                    t.onComplete?.Invoke();
                }
                t.killed = true;
                playing.Remove(t);
            }
            return hit.Length;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return a + (b - a) * p;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Play(new ValueTweener<Vector3>(target, () => target.localScale, v => target.localScale = v, Lerp, endValue, duration));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Play(new ValueTweener<float>(target, () => target.localPosition.y, v =>
            {
                var p = target.localPosition;
                p.y = snapping ? Mathf.Round(v) : v;
                target.localPosition = p;
            }, (a, b, p) => a + (b - a) * p, endValue, duration));
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Append is the only way to build a sequence in this stub; DOTween also offers Join,
        /// Insert, Prepend, AppendInterval and AppendCallback.
        /// </summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(t);
            return s;
        }

        /// <summary>
        /// Only a loop count is taken: every loop restarts from the value captured at the first
        /// start, as DOTween's default LoopType.Restart does, and there is no overload for Yoyo or
        /// Incremental loops.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independent = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>
        /// Each tween holds this one callback; DOTween's other callbacks, such as OnStart, OnUpdate
        /// and OnKill, are absent here.
        /// </summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
