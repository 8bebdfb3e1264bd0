// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: settings, callbacks, sequence building, Kill/Complete.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t.SetEase(ease, t == null ? 0 : t.overshoot);
        }

        // For Back eases the overshoot; for Flash eases the number of flashes (an integer, as DOTween casts it).
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t != null && t.active)
            {
                t.easeType = ease;
                t.overshoot = EaseManager.IsFlash(ease) ? (int)overshoot : overshoot;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.creationLocked)
            {
                t.delay = delay > 0 ? delay : 0;
                t.elapsedDelay = 0;
                t.delayComplete = t.delay <= 0;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null && t.active && !t.creationLocked)
            {
                t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onKill = action;
            }
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onPlay = action;
            }
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onUpdate = action;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s?.Append(t);

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s?.InsertCallback(atPosition, callback);

        public static Sequence PrependInterval(this Sequence s, float interval) => s?.PrependInterval(interval);
    }

    public static class TweenExtensions
    {
        // complete: jumps to the end first (OnComplete runs), then kills (OnKill runs). Nested tweens are left to their sequence.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenceParent != null)
            {
                return;
            }
            if (complete)
            {
                DOTween.CompleteTween(t, false);
            }
            DOTween.KillTween(t);
        }

        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (t != null)
            {
                DOTween.CompleteTween(t, withCallbacks);
            }
        }
    }
}
