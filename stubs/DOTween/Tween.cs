// Stand-in for DOTween's tween types (DG.Tweening): Tween, Tweener, Sequence and the enums their settings take. Tweens run on the player loop over their duration, linearly.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only some of DOTween's eases are listed here. None of them changes the motion in this stub,
    /// where progress is always linear in time.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutQuad,
        InCubic,
        OutCubic,
        InQuart,
        InQuint,
        OutQuint,
        InOutExpo,
        OutElastic,
        InBack,
        OutBack,
        InBounce,
        OutBounce,
        Flash
    }

    /// <summary>
    /// DOTween also has an Incremental loop type, which this stub lacks.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    /// <summary>
    /// DOTween's PathMode also has Ignore, TopDown2D and Sidescroller2D; this stub has only Full3D.
    /// </summary>
    public enum PathMode
    {
        Full3D
    }

    /// <summary>
    /// One tween or sequence. Its position is the time played since the end of its delay, over all
    /// loops; Goto moves it there, applying values and firing what lies between.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;

        internal bool active = true;
        internal bool isSequenced;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool delayComplete;
        internal float elapsedDelay;
        internal double position;
        internal int gotoCount;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        internal double FullDuration
        {
            get
            {
                if (duration <= 0)
                {
                    return 0;
                }
                return loops < 0 ? double.PositiveInfinity : (double)duration * loops;
            }
        }

        internal bool TargetDestroyed
        {
            get { return !ReferenceEquals(target, null) && target == null; }
        }

        internal virtual void Startup()
        {
        }

        /// <summary>Applies the stretch of one cycle from time a to time b (either direction).</summary>
        internal abstract void Segment(float a, float b, bool includeA, bool withCallbacks);

        /// <summary>Puts everything back to the start of a cycle, before a Restart loop begins.</summary>
        internal virtual void Rewind()
        {
        }

        internal virtual void MarkKilled()
        {
            active = false;
        }

        /// <summary>One frame of a top-level tween: the delay first, then the playing time.</summary>
        internal void Advance(float dt)
        {
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                {
                    return;
                }
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
                delayComplete = true;
            }
            Goto(position + dt, true);
        }

        /// <summary>
        /// Moves to a position. withCallbacks says whether a Sequence's own callbacks fire on the
        /// way; OnComplete callbacks fire whenever a tween reaches its end.
        /// </summary>
        internal void Goto(double to, bool withCallbacks)
        {
            bool first = !startupDone;
            if (first)
            {
                startupDone = true;
                Startup();
            }
            double full = FullDuration;
            if (to >= full - 1e-5)
            {
                to = full;
            }
            if (to < 0)
            {
                to = 0;
            }
            double from = position;
            if (!first && to == from)
            {
                return;
            }
            position = to;
            int id = ++gotoCount;

            float d = duration;
            if (d <= 0)
            {
                Segment(0, 0, true, withCallbacks);
                if (!active || gotoCount != id)
                {
                    return;
                }
            }
            else if (first || to > from)
            {
                int cFrom = first ? 0 : CycleOfEnd(from);
                float lFrom = first ? 0 : (float)(from - (double)cFrom * d);
                int cTo = CycleOfEnd(to);
                float lTo = (float)(to - (double)cTo * d);
                for (int c = cFrom; c <= cTo; c++)
                {
                    float a = c == cFrom ? lFrom : 0;
                    bool includeA = c == cFrom ? first : true;
                    float b = c == cTo ? lTo : d;
                    if (c > cFrom && loopType == LoopType.Restart)
                    {
                        Rewind();
                    }
                    RunCycle(c, a, b, includeA, withCallbacks);
                    if (!active || gotoCount != id)
                    {
                        return;
                    }
                }
            }
            else
            {
                int cFrom = CycleOfEnd(from);
                float lFrom = (float)(from - (double)cFrom * d);
                int cTo = (int)Math.Floor(to / d + 1e-6);
                if (cTo > cFrom)
                {
                    cTo = cFrom;
                }
                float lTo = Math.Max(0f, (float)(to - (double)cTo * d));
                for (int c = cFrom; c >= cTo; c--)
                {
                    float a = c == cFrom ? lFrom : d;
                    bool includeA = c != cFrom;
                    float b = c == cTo ? lTo : 0;
                    RunCycle(c, a, b, includeA, withCallbacks);
                    if (!active || gotoCount != id)
                    {
                        return;
                    }
                }
            }

            bool nowComplete = loops >= 0 && to >= full;
            if (nowComplete && !isComplete)
            {
                isComplete = true;
                isPlaying = false;
                TweenManager.Fire(onComplete);
            }
            else if (!nowComplete)
            {
                isComplete = false;
            }
        }

        void RunCycle(int cycle, float a, float b, bool includeA, bool withCallbacks)
        {
            if (loopType == LoopType.Yoyo && cycle % 2 == 1)
            {
                Segment(duration - a, duration - b, includeA, withCallbacks);
            }
            else
            {
                Segment(a, b, includeA, withCallbacks);
            }
        }

        /// <summary>The cycle a position ends: an exact cycle boundary belongs to the cycle before it.</summary>
        int CycleOfEnd(double p)
        {
            if (p <= 0)
            {
                return 0;
            }
            int c = (int)Math.Ceiling(p / duration - 1e-6) - 1;
            return c < 0 ? 0 : c;
        }
    }

    /// <summary>A tween of one value: Startup captures where it starts, Apply sets it at a fraction of the way.</summary>
    public abstract class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal override void Startup()
        {
            if (startup != null)
            {
                startup();
            }
        }

        internal override void Segment(float a, float b, bool includeA, bool withCallbacks)
        {
            // The fraction is the plain share of elapsed time. For example, b = 0.5 with a
            // duration of 2 gives 0.25. DOTween would pass that share through the tween's ease,
            // which is OutQuad unless SetEase changes it.
            float f = duration > 0 ? b / duration : 1;
            if (f < 0)
            {
                f = 0;
            }
            if (f > 1)
            {
                f = 1;
            }
            apply(f);
        }
    }

    /// <summary>
    /// A timeline of nested tweens and callbacks. Nested tweens are driven only by it; each item
    /// is applied when the timeline reaches it, in the order it was added.
    /// </summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public Tween tween;
            public TweenCallback callback;
            public float start;
            public float end;
        }

        readonly List<Item> items = new List<Item>();
        float lastInsertTime;

        internal Sequence()
        {
        }

        internal void DoInsert(float at, Tween t)
        {
            TweenManager.Nest(t);
            at += t.delay;
            t.delay = 0;
            t.delayComplete = true;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            float end = at + (float)t.FullDuration;
            items.Add(new Item { tween = t, start = at, end = end });
            lastInsertTime = at;
            if (end > duration)
            {
                duration = end;
            }
        }

        internal void DoAppend(Tween t)
        {
            DoInsert(duration, t);
        }

        internal void DoJoin(Tween t)
        {
            DoInsert(lastInsertTime, t);
        }

        internal void DoAppendInterval(float interval)
        {
            lastInsertTime = duration;
            duration += interval;
        }

        internal void DoInsertCallback(float at, TweenCallback callback)
        {
            items.Add(new Item { callback = callback, start = at, end = at });
            lastInsertTime = at;
            if (at > duration)
            {
                duration = at;
            }
        }

        internal void DoAppendCallback(TweenCallback callback)
        {
            DoInsertCallback(duration, callback);
        }

        internal override void Segment(float a, float b, bool includeA, bool withCallbacks)
        {
            int id = gotoCount;
            if (b >= a)
            {
                for (int i = 0; i < items.Count && active && gotoCount == id; i++)
                {
                    Item it = items[i];
                    if (it.callback != null)
                    {
                        if ((includeA ? it.start >= a : it.start > a) && it.start <= b && withCallbacks)
                        {
                            TweenManager.Fire(it.callback);
                        }
                    }
                    else if (it.start <= b && (includeA ? it.end >= a : it.end > a))
                    {
                        GotoNested(it, b, withCallbacks);
                    }
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active && gotoCount == id; i--)
                {
                    Item it = items[i];
                    if (it.callback != null)
                    {
                        if ((includeA ? it.start <= a : it.start < a) && it.start >= b && withCallbacks)
                        {
                            TweenManager.Fire(it.callback);
                        }
                    }
                    else if (it.end >= b && (includeA ? it.start <= a : it.start < a))
                    {
                        GotoNested(it, b, withCallbacks);
                    }
                }
            }
        }

        void GotoNested(Item it, float time, bool withCallbacks)
        {
            Tween t = it.tween;
            if (!t.active || t.TargetDestroyed)
            {
                return;
            }
            double local = time - it.start;
            if (local < 0)
            {
                local = 0;
            }
            if (local > it.end - it.start)
            {
                local = it.end - it.start;
            }
            t.Goto(local, withCallbacks);
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Tween t = items[i].tween;
                if (t != null && t.startupDone && t.active && !t.TargetDestroyed)
                {
                    t.Goto(0, false);
                }
            }
        }

        internal override void MarkKilled()
        {
            base.MarkKilled();
            foreach (Item it in items)
            {
                if (it.tween != null)
                {
                    it.tween.MarkKilled();
                }
            }
        }
    }
}
