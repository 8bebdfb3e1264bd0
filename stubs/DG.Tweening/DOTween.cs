// Stand-in for DOTween's manager: keeps the active tweens and advances them on the host's TweenUpdate step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal const Ease defaultEaseType = Ease.OutQuad;

        private static readonly List<Tween> _tweens = new List<Tween>();
        private static readonly List<Tween> _killQueue = new List<Tween>();
        private static bool _updating;

        static DOTween()
        {
            UnityEngine.Host.PlayerLoop.TweenUpdate += Update;
            UnityEngine.Host.PlayerLoop.Resetting += () =>
            {
                _tweens.Clear();
                _killQueue.Clear();
                _updating = false;
            };
        }

        /// <summary>
        /// Empty here. In DOTween, Init applies the given settings, creates its manager object and
        /// returns an object for further setup, and it also runs by itself when the first tween is
        /// made.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>
        /// Here a single list is sized to the sum of both arguments. DOTween keeps separate
        /// capacities for tweeners and sequences, each set by its own argument.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            _tweens.Capacity = Math.Max(_tweens.Count, tweenersCapacity + sequencesCapacity);
        }

        public static Sequence Sequence() => new Sequence();

        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int n = complete ? Matching(targetOrId).Count(t => CompleteTween(t, false) && !t.active) : 0;
            foreach (Tween t in Matching(targetOrId))
            {
                n++;
                KillTween(t);
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            if (complete)
            {
                n += _tweens.ToArray().Count(t => t.active && CompleteTween(t, false) && !t.active);
            }
            // Tweens that OnKill callbacks create are killed too, as DOTween's DespawnAll does.
            for (int pass = 0; pass < 100; pass++)
            {
                Tween[] alive = _tweens.Where(t => t.active).ToArray();
                if (alive.Length == 0)
                {
                    break;
                }
                foreach (Tween t in alive)
                {
                    n++;
                    KillTween(t);
                }
            }
            return n;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            return targetOrId == null ? 0 : Matching(targetOrId).Count(t => CompleteTween(t, withCallbacks));
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            return targetOrId != null && Matching(targetOrId).Any(t => (!alsoCheckIfIsPlaying || t.isPlaying) && (!t.isComplete || !t.autoKill));
        }

        // Kills every tween (their OnKill runs) and forgets those the callbacks create.
        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored here. In DOTween, true also destroys its manager
            // object and resets its settings to their defaults.
            foreach (Tween t in _tweens.ToArray())
            {
                if (t.active)
                {
                    t.active = false;
                    Call(t.onKill);
                }
            }
            foreach (Tween t in _tweens)
            {
                t.active = false;
            }
            _tweens.Clear();
            _killQueue.Clear();
        }

        public static int TogglePauseAll()
        {
            int n = 0;
            foreach (Tween t in _tweens.ToArray())
            {
                if (t.active && (t.isPlaying ? Pause(t) : Play(t)))
                {
                    n++;
                }
            }
            return n;
        }

        internal static int Pause(object target) => Matching(target).Count(Pause);

        internal static int Play(object target) => Matching(target).Count(Play);

        private static bool Pause(Tween t)
        {
            if (!t.isPlaying)
            {
                return false;
            }
            t.isPlaying = false;
            return true;
        }

        private static bool Play(Tween t)
        {
            if (t.isPlaying || t.isComplete)
            {
                return false;
            }
            t.isPlaying = true;
            if (t.playedOnce && t.delayComplete)
            {
                Call(t.onPlay);
            }
            return true;
        }

        // Active top-level tweens with that target, newest first (DOTween's filtered order).
        private static Tween[] Matching(object target)
        {
            return _tweens.Where(t => t.active && t.target != null && (ReferenceEquals(target, t.target) || target.Equals(t.target))).Reverse().ToArray();
        }

        internal static void Register(Tween t)
        {
            _tweens.Add(t);
        }

        internal static void Unregister(Tween t)
        {
            _tweens.Remove(t);
        }

        // DOTween's safe mode: an exception in a callback is logged and does not stop the tween engine.
        internal static void Call(TweenCallback callback)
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
                UnityEngine.Debug.LogWarning("DOTween: an error inside a tween callback was silently taken care of > " + e);
            }
        }

        internal static bool CompleteTween(Tween t, bool withCallbacks)
        {
            if (!t.active || t.sequenceParent != null || t.loops == -1 || t.isComplete)
            {
                return false;
            }
            t.GotoTime(t.duration * t.loops, withCallbacks);
            t.isPlaying = false;
            if (t.active && (t.autoKill || t.failed))
            {
                KillTween(t);
            }
            return true;
        }

        // Inside the update loop the kill is only marked; OnKill runs when the loop ends, as in DOTween.
        internal static void KillTween(Tween t)
        {
            if (!t.active || t.sequenceParent != null)
            {
                return;
            }
            t.active = false;
            if (_updating)
            {
                _killQueue.Add(t);
            }
            else
            {
                _tweens.Remove(t);
                t.FireKill();
            }
        }

        private static void Update()
        {
            if (_tweens.Count == 0)
            {
                return;
            }
            float dt = UnityEngine.Time.deltaTime;
            _updating = true;
            try
            {
                // A copy: tweens created this frame (also by callbacks) get their first step next frame.
                foreach (Tween t in _tweens.ToArray())
                {
                    if (!t.active || !t.isPlaying || t.sequenceParent != null || t.createdFrame == UnityEngine.Time.frameCount)
                    {
                        continue;
                    }
                    if (t.TargetGone)
                    {
                        KillTween(t);
                        continue;
                    }
                    t.creationLocked = true;
                    float d = dt;
                    if (d < 0.000001f && d > -0.000001f)
                    {
                        continue;
                    }
                    if (!t.delayComplete)
                    {
                        t.elapsedDelay += d;
                        if (t.elapsedDelay < t.delay)
                        {
                            continue;
                        }
                        d = t.elapsedDelay - t.delay;
                        t.elapsedDelay = t.delay;
                        t.delayComplete = true;
                        if (d <= 0)
                        {
                            continue;
                        }
                    }
                    if (t.GotoTime(t.elapsed + d, true))
                    {
                        KillTween(t);
                    }
                }
            }
            finally
            {
                _updating = false;
            }
            while (_killQueue.Count > 0)
            {
                Tween[] killed = _killQueue.ToArray();
                _killQueue.Clear();
                foreach (Tween t in killed)
                {
                    _tweens.Remove(t);
                    t.FireKill();
                }
            }
        }
    }
}
