// Stand-in for DOTween's Ease enum and its easing curves (Penner's equations, DOTween's Flash).
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutSine,
        OutQuad,
        OutCubic,
        OutBack,
        InOutBack,
        InFlash,
        OutFlash
    }

    internal static class EaseManager
    {
        internal static bool IsFlash(Ease e) => e == Ease.InFlash || e == Ease.OutFlash;

        // p is the elapsed fraction (0..1); s is the overshoot (Back) or the number of flashes (Flash).
        internal static float Evaluate(Ease e, float p, float s)
        {
            switch (e)
            {
                case Ease.OutSine:
                    return MathF.Sin(p * MathF.PI / 2f);
                case Ease.OutQuad:
                    return -p * (p - 2f);
                case Ease.OutCubic:
                    p -= 1f;
                    return p * p * p + 1f;
                case Ease.OutBack:
                    p -= 1f;
                    return p * p * ((s + 1f) * p + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    p *= 2f;
                    if (p < 1f)
                    {
                        return 0.5f * (p * p * ((s + 1f) * p - s));
                    }
                    p -= 2f;
                    return 0.5f * (p * p * ((s + 1f) * p + s) + 2f);
                case Ease.InFlash:
                case Ease.OutFlash:
                    return Flash(p, s, e == Ease.InFlash);
                default:
                    return p;
            }
        }

        // Goes to the end and back once per flash: odd counts end on the end value, even ones on the start.
        private static float Flash(float p, float flashes, bool easeIn)
        {
            float n = flashes < 1f ? 1f : flashes;
            int step = (int)MathF.Ceiling(p * n);
            float stepLength = 1f / n;
            float time = p - stepLength * (step - 1);
            float dir = step % 2 != 0 ? 1f : -1f;
            if (dir < 0)
            {
                time -= stepLength;
            }
            float f = time * dir / stepLength;
            return easeIn ? f * f : -f * (f - 2f);
        }
    }
}
