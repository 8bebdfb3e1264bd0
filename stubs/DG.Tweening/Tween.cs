// Stand-in for DOTween's tween types (Tween, Tweener, Sequence), callbacks and enums: a time-driven tween engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum PathType { Linear, CatmullRom }
    /// <summary>
    /// Only Full3D exists here, while DOTween's PathMode also has Ignore, TopDown2D and Sideways2D.
    /// </summary>
    public enum PathMode { Full3D }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsedDelay, position, elapsed;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease easeType;
        internal float overshoot = 1.70158f;
        internal bool active = true, isPlaying = true, autoKill = true, delayComplete = true;
        internal bool startupDone, playedOnce, isComplete, creationLocked, failed;
        // DOTween first updates a tween on the update cycle after the one it was created in.
        internal readonly int createdFrame = UnityEngine.Time.frameCount;
        internal Sequence sequenceParent;
        internal TweenCallback onStart, onPlay, onUpdate, onStepComplete, onComplete, onKill;

        internal Tween()
        {
            DOTween.Register(this);
        }

        // DOTween's safe mode: a tween whose target is a destroyed Unity object stops.
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal bool Alive => sequenceParent == null ? active : sequenceParent.Alive;

        internal abstract bool Startup();

        internal abstract bool ApplyAt(float pos, bool inverse, int incLoops, bool isUpdate);

        // Goes to a time on the whole timeline (all loops, no delay); true when the tween must be killed.
        internal bool GotoTime(float to, bool isUpdate)
        {
            int toLoops;
            float toPos;
            if (duration <= 0)
            {
                toLoops = loops < 0 ? completedLoops + 1 : loops;
                toPos = 0;
            }
            else
            {
                if (to < 0)
                {
                    to = 0;
                }
                toLoops = (int)(to / duration);
                toPos = to - toLoops * duration;
                if (loops >= 0 && toLoops >= loops)
                {
                    toLoops = loops;
                    toPos = duration;
                }
            }
            elapsed = to;
            return DoGoto(toPos, toLoops, isUpdate);
        }

        private bool DoGoto(float toPos, int toLoops, bool isUpdate)
        {
            if (TargetGone)
            {
                failed = true;
                return true;
            }
            if (!startupDone)
            {
                bool ok;
                try
                {
                    ok = Startup();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogWarning("DOTween: tween startup failed and the tween was killed > " + e);
                    ok = false;
                }
                if (!ok)
                {
                    failed = true;
                    return true;
                }
                startupDone = true;
            }
            if (!playedOnce && isUpdate)
            {
                playedOnce = true;
                DOTween.Call(onStart);
                if (!Alive)
                {
                    return true;
                }
                DOTween.Call(onPlay);
                if (!Alive)
                {
                    return true;
                }
            }
            int prevLoops = completedLoops;
            bool wasComplete = isComplete;
            completedLoops = toLoops;
            if (loops != -1)
            {
                isComplete = completedLoops >= loops;
            }
            int newSteps = isUpdate && completedLoops > prevLoops ? completedLoops - prevLoops : 0;
            position = toPos > duration ? duration : toPos;
            if (position <= 0)
            {
                position = completedLoops > 0 || isComplete ? duration : 0;
            }
            if (isComplete)
            {
                isPlaying = false;
            }
            bool inverse = loops != 1 && loopType == LoopType.Yoyo
                && (position < duration ? completedLoops % 2 != 0 : completedLoops % 2 == 0);
            int inc = loopType != LoopType.Incremental ? 0 : position >= duration && completedLoops > 0 ? completedLoops - 1 : completedLoops;
            if (!ApplyAt(position, inverse, inc, isUpdate))
            {
                if (Alive)
                {
                    failed = true;
                }
                return true;
            }
            DOTween.Call(onUpdate);
            for (int i = 0; i < newSteps && Alive; i++)
            {
                DOTween.Call(onStepComplete);
            }
            if (isComplete && !wasComplete)
            {
                DOTween.Call(onComplete);
            }
            return autoKill && isComplete;
        }

        internal virtual void FireKill()
        {
            DOTween.Call(onKill);
        }
    }

    public class Tweener : Tween
    {
        internal Func<Tweener, Action<float>> setup;
        internal Action<float> apply;
        internal bool segmented;

        internal Tweener(object target, float duration, Func<Tweener, Action<float>> setup)
        {
            this.target = target;
            this.duration = duration > 0 ? duration : 0;
            this.setup = setup;
            easeType = DOTween.defaultEaseType;
        }

        internal float Eased(float p) => EaseManager.Evaluate(easeType, p, overshoot);

        // The start values are captured here, when the tween first runs after its delay.
        internal override bool Startup()
        {
            apply = setup(this);
            return apply != null;
        }

        internal override bool ApplyAt(float pos, bool inverse, int incLoops, bool isUpdate)
        {
            float raw = duration > 0 ? pos / duration : 1f;
            if (inverse)
            {
                raw = 1f - raw;
            }
            try
            {
                apply(segmented ? raw : Eased(raw) + incLoops);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("DOTween: an error while applying a tween was silently taken care of > " + e);
                return false;
            }
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start, end;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastInsert, _lastPos;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        private bool CanAdd(Tween t)
        {
            return active && !creationLocked && t != null && t.active && t.sequenceParent == null && !t.creationLocked && t != this;
        }

        internal Sequence Insert(float at, Tween t)
        {
            if (!CanAdd(t))
            {
                return this;
            }
            DOTween.Unregister(t);
            at += t.delay;
            _lastInsert = at;
            t.sequenceParent = this;
            t.creationLocked = true;
            t.autoKill = false;
            t.delay = t.elapsedDelay = 0;
            t.delayComplete = true;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            Item item = new Item { start = at, end = at + t.duration * t.loops, tween = t };
            _items.Add(item);
            if (item.end > duration)
            {
                duration = item.end;
            }
            return this;
        }

        internal Sequence Append(Tween t) => Insert(duration, t);

        internal Sequence InsertCallback(float at, TweenCallback callback)
        {
            if (active && !creationLocked && callback != null)
            {
                _items.Add(new Item { start = at, end = at, callback = callback });
                if (at > duration)
                {
                    duration = at;
                }
            }
            return this;
        }

        internal Sequence PrependInterval(float interval)
        {
            if (active && !creationLocked)
            {
                foreach (Item item in _items)
                {
                    item.start += interval;
                    item.end += interval;
                }
                _lastInsert += interval;
                duration += interval;
            }
            return this;
        }

        internal override bool Startup()
        {
            List<Item> sorted = _items.OrderBy(i => i.start).ToList();
            _items.Clear();
            _items.AddRange(sorted);
            return true;
        }

        // Drives the children: forward in insertion order, each one started when the timeline reaches it.
        internal override bool ApplyAt(float pos, bool inverse, int incLoops, bool isUpdate)
        {
            float to = inverse ? duration - pos : pos;
            if (easeType != Ease.Linear && duration > 0)
            {
                to = duration * EaseManager.Evaluate(easeType, to / duration, overshoot);
            }
            if (to >= _lastPos)
            {
                foreach (Item item in _items)
                {
                    if (!Alive)
                    {
                        return false;
                    }
                    if (item.start > to)
                    {
                        continue;
                    }
                    if (item.callback != null)
                    {
                        if (!item.fired)
                        {
                            item.fired = true;
                            if (isUpdate)
                            {
                                DOTween.Call(item.callback);
                            }
                        }
                        continue;
                    }
                    Tween t = item.tween;
                    if (t.failed || t.isComplete)
                    {
                        continue;
                    }
                    // Past its end a child goes to exactly its full time: end - start can round just below it.
                    t.GotoTime(to >= item.end ? t.duration * t.loops : to - item.start, isUpdate);
                }
            }
            else
            {
                for (int i = _items.Count - 1; i >= 0; i--)
                {
                    if (!Alive)
                    {
                        return false;
                    }
                    Item item = _items[i];
                    if (item.start > _lastPos)
                    {
                        continue;
                    }
                    if (item.callback != null)
                    {
                        item.fired = item.fired && item.start <= to;
                        continue;
                    }
                    if (!item.tween.failed && item.tween.startupDone)
                    {
                        item.tween.GotoTime(Math.Max(0, Math.Min(to - item.start, item.end - item.start)), false);
                    }
                }
            }
            _lastPos = to;
            return Alive;
        }

        internal override void FireKill()
        {
            base.FireKill();
            foreach (Item item in _items)
            {
                item.tween?.FireKill();
            }
        }
    }
}
