// Stand-in for DOTween's DOTween class (sequences, virtual float tweens, kill all) and the manager that plays every tween once per frame on the player loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return TweenMath.Create<float, float, FloatOptions>(null, duration, null, f => setter(TweenMath.Lerp(startValue, endValue, f)));
        }

        public static int KillAll(bool complete = false)
        {
            return TweenManager.KillWhere(t => true, complete);
        }
    }

    /// <summary>
    /// Holds the top-level tweens (nested ones are played by their Sequence) and advances them
    /// after each frame's updates. A tween made during a frame first moves at that frame's tick;
    /// one made during the tick waits for the next.
    /// </summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Player.AddTicker(Tick);
            Player.AddReset(() => DOTween.KillAll());
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        internal static void Nest(Tween t)
        {
            t.isSequenced = true;
        }

        static void Tick()
        {
            int count = tweens.Count;
            for (int i = 0; i < count; i++)
            {
                Tween t = tweens[i];
                if (!t.active || t.isSequenced)
                {
                    continue;
                }
                if (t.TargetDestroyed)
                {
                    t.MarkKilled();
                    continue;
                }
                if (!t.isPlaying)
                {
                    continue;
                }
                // Frame time is used as is; DOTween also scales it by its global DOTween.timeScale
                // and by each tween's timeScale, neither of which exists here.
                float dt = t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                try
                {
                    t.Advance(dt);
                }
                catch (Exception e)
                {
                    Player.Report(e, "DOTween: tween stopped by an exception: ");
                    t.MarkKilled();
                }
                if (t.active && t.isComplete && t.autoKill)
                {
                    t.MarkKilled();
                }
            }
            tweens.RemoveAll(t => !t.active || t.isSequenced);
        }

        internal static int KillWhere(Predicate<Tween> match, bool complete)
        {
            int killed = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && !t.isSequenced && match(t))
                {
                    Kill(t, complete);
                    killed++;
                }
            }
            return killed;
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (!t.active || t.isSequenced)
            {
                return;
            }
            if (complete)
            {
                Complete(t);
            }
            t.MarkKilled();
        }

        /// <summary>Jumps to the end: values and OnComplete, but not a Sequence's own callbacks.</summary>
        internal static void Complete(Tween t)
        {
            if (!t.active || t.isSequenced || t.isComplete || t.loops < 0)
            {
                return;
            }
            t.delayComplete = true;
            t.Goto(t.FullDuration, false);
            if (t.active && t.isComplete && t.autoKill)
            {
                t.MarkKilled();
            }
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Player.Report(e, "DOTween: callback error: ");
            }
        }
    }

    internal static class TweenMath
    {
        internal static TweenerCore<T1, T2, TPlugOptions> Create<T1, T2, TPlugOptions>(UnityEngine.Object target, float duration, Action startup, Action<float> apply) where TPlugOptions : struct
        {
            TweenerCore<T1, T2, TPlugOptions> t = new TweenerCore<T1, T2, TPlugOptions>();
            t.target = target;
            t.duration = duration;
            t.startup = startup;
            t.apply = apply;
            return t;
        }

        internal static float Lerp(float a, float b, float f)
        {
            return a + (b - a) * f;
        }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float f)
        {
            return new Vector2(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f));
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float f)
        {
            return new Vector3(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f), Lerp(a.z, b.z, f));
        }

        internal static Color Lerp(Color a, Color b, float f)
        {
            return new Color(Lerp(a.r, b.r, f), Lerp(a.g, b.g, f), Lerp(a.b, b.b, f), Lerp(a.a, b.a, f));
        }
    }
}
