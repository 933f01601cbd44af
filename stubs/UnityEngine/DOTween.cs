// Stand-in for DOTween, not the real library: tweens start from the value at their first frame, advance
// by Time.deltaTime, and are dropped on Host.Reset or when their target is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these two eases exist in this stub; DOTween's Ease enum has many more, such as Linear,
    /// InQuad and OutBounce.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        OutBack,
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Func<Action<float>> begin;
        internal Action<float> apply;
    }

    public sealed class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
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
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenManager.Add(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return k => target.localScale = from + (endValue - from) * k;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenManager.Add(target, duration, () =>
            {
                float from = target.alpha;
                return k => target.alpha = from + (endValue - from) * k;
            });
        }

        // Kills the target's tweens without completing them; returns how many.
        public static int DOKill(this Component target)
        {
            // DOTween's DOKill also takes an optional complete flag that, when true, completes the
            // tweens before killing them; this stub has no such flag and always kills them where
            // they stand.
            return TweenManager.tweens.RemoveAll(t => ReferenceEquals(t.target, target));
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Host.BeforeUpdate += Update;
            Host.Resetting += tweens.Clear;
        }

        internal static Tweener Add(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin };
            tweens.Add(t);
            return t;
        }

        private static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!tweens.Contains(t))
                {
                    continue;
                }
                if (t.target == null)
                {
                    tweens.Remove(t);
                    continue;
                }
                if (t.apply == null)
                {
                    t.apply = t.begin();
                }
                t.elapsed += Time.deltaTime;
                float p = t.duration > 0 ? Mathf.Min(1, t.elapsed / t.duration) : 1;
                t.apply(Evaluate(t.ease, p));
                if (p < 1)
                {
                    continue;
                }
                tweens.Remove(t);
                if (t.onComplete != null)
                {
                    try
                    {
                        t.onComplete();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        private static float Evaluate(Ease ease, float p)
        {
            if (ease == Ease.OutBack)
            {
                const float s = 1.70158f;
                p -= 1;
                return p * p * ((s + 1) * p + s) + 1;
            }
            return -p * (p - 2);
        }
    }
}
