// Stand-in for DOTween (DG.Tweening): real tweens over time, ticked by the engine stand-in's frame driver.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InOutCubic,
        OutElastic
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public interface IDOTweenInit { }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal bool killed;

        /// <summary>Applies the eased progress 0..1.</summary>
        internal abstract void Apply(float t);

        internal void Tick(float dt)
        {
            elapsed += dt;
            int loop = duration > 0f ? (int)(elapsed / duration) : loops;
            bool done = loops >= 0 && loop >= loops;
            float t = done ? 1f : (duration > 0f ? (elapsed - loop * duration) / duration : 1f);
            if (!done && loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            if (done && loopType == LoopType.Yoyo && loops % 2 == 0) t = 0f;
            Apply(Evaluate(t));
            if (done) Complete();
        }

        internal void Complete()
        {
            killed = true;
            if (onComplete != null) onComplete();
        }

        float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.OutElastic:
                    return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                default:
                    return t;
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Action<float> setter;

        internal Tweener(object target, float duration, Action<float> setter)
        {
            this.target = target;
            this.duration = duration;
            this.setter = setter;
        }

        internal override void Apply(float t)
        {
            setter(t);
        }
    }

    /// <summary>Plays its appended tweens one after the other.</summary>
    public class Sequence : Tween
    {
        readonly List<Tween> tweens = new List<Tween>();

        public Sequence Append(Tween tween)
        {
            DOTween.tweens.Remove(tween);
            tweens.Add(tween);
            duration += tween.duration;
            return this;
        }

        internal override void Apply(float t)
        {
            float time = t * duration;
            foreach (var tween in tweens)
            {
                tween.Apply(tween.duration > 0f ? Mathf.Clamp(time / tween.duration, 0f, 1f) : 1f);
                time -= tween.duration;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// In this stub, Init does nothing and returns null, unlike DOTween, which sets itself up
        /// and returns an object that takes further settings.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null)
        {
            return null;
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        public static void Tick(float dt)
        {
            foreach (var tween in tweens.ToList())
            {
                if (!tween.killed) tween.Tick(dt);
            }
            tweens.RemoveAll(t => t.killed);
        }

        /// <summary>
        /// In this stub, KillAll takes no complete argument and returns nothing, unlike DOTween's,
        /// which returns the number of tweens it killed.
        /// </summary>
        public static void KillAll()
        {
            tweens.Clear();
        }

        internal static int Kill(object target, bool complete)
        {
            var killed = tweens.Where(t => t.target == target && !t.killed).ToList();
            foreach (var tween in killed)
            {
                if (complete)
                {
                    tween.Apply(1f);
                    tween.Complete();
                }
                tween.killed = true;
            }
            return killed.Count;
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.Add(new Tweener(target, duration, t => target.localScale = start + (endValue - start) * t));
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float start = target.volume;
            return DOTween.Add(new Tweener(target, duration, t => target.volume = start + (endValue - start) * t));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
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
}

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (complete && !t.killed)
            {
                t.Apply(1f);
                t.Complete();
            }
            t.killed = true;
        }
    }
}
