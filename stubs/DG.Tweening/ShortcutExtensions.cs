// Stand-in for DOTween's shortcut extensions (DO* on Transform, RectTransform, Camera, SpriteRenderer, UI Image/Graphic, ScrollRect).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform: position, scale, rotation ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V3(target, () => target.position, x => target.position = x, endValue, duration, snapping);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, () => target.position, x => target.position = x, 0, endValue, duration, snapping);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, () => target.position, x => target.position = x, 1, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => V3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, () => target.localPosition, x => target.localPosition = x, 0, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(target, () => target.localPosition, x => target.localPosition = x, 1, endValue, duration, snapping);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => V3(target, () => target.localScale, x => target.localScale = x, endValue, duration, false);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localScale, x => target.localScale = x, 0, endValue, duration, false);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Axis(target, () => target.localScale, x => target.localScale = x, 1, endValue, duration, false);

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.rotation, x => target.rotation = x, endValue, duration, mode);

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => Rotate(target, () => target.localRotation, x => target.localRotation = x, endValue, duration, mode);

        // ---- Blendable: each adds its own change to the current value, so several can run on one transform ----

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration)
            => By(target, byValue, duration, d => target.position += d);

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
            => By(target, byValue, duration, d => target.localPosition += d);

        public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration)
            => By(target, byValue, duration, d => target.localScale += d);

        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, duration, tw =>
            {
                Quaternion last = Quaternion.identity;
                return v =>
                {
                    Quaternion q = Quaternion.Euler(byValue * v);
                    target.rotation = mode == RotateMode.LocalAxisAdd
                        ? target.rotation * (Quaternion.Inverse(last) * q)
                        : q * Quaternion.Inverse(last) * target.rotation;
                    last = q;
                };
            });
        }

        // ---- Punch and shake: oscillations that end back on the start value ----

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => Punch(target, () => target.localPosition, x => target.localPosition = x, punch, duration, vibrato, elasticity);

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => Punch(target, () => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity);

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
            => Punch(target, () => target.localRotation.eulerAngles, x => target.localRotation = Quaternion.Euler(x), punch, duration, vibrato, elasticity);

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
            => Shake(target, () => target.localPosition, x => target.localPosition = Snap(x, snapping), duration, new Vector3(strength, strength, strength), false, vibrato, randomness, fadeOut);

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => Shake(target, () => target.localScale, x => target.localScale = x, duration, new Vector3(strength, strength, strength), false, vibrato, randomness, fadeOut);

        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
            => Shake(target, () => target.localScale, x => target.localScale = x, duration, strength, true, vibrato, randomness, fadeOut);

        // ---- Jump and path ----

        // A sequence (target: the transform) eased OutQuad as in DOTween: x/z go straight, y arcs numJumps times.
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = numJumps < 1 ? 1 : numJumps;
            // Here the whole jump runs in one tween, and each jump's height follows a parabola
            // that peaks at jumpPower halfway through the jump. DOTween instead joins separate X,
            // Y and Z tweens in the sequence, with Y looping up and down once per jump.
            Tweener move = Make(target, duration, tw =>
            {
                Vector3 s = target.position;
                return v =>
                {
                    float f = v >= 1f ? 0f : v * jumps - MathF.Floor(v * jumps);
                    Vector3 p = s + (endValue - s) * v;
                    p.y = s.y + (endValue.y - s.y) * EaseManager.Evaluate(Ease.OutQuad, v, 0) + jumpPower * 4f * f * (1f - f);
                    target.position = Snap(p, snapping);
                };
            });
            move.easeType = Ease.Linear;
            Sequence seq = new Sequence();
            seq.Append(move);
            seq.target = target;
            seq.easeType = DOTween.defaultEaseType;
            return seq;
        }

        // Moves from the current position through the waypoints at constant speed (CatmullRom: a smooth curve).
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // pathMode is never read here. In DOTween it decides how the target is oriented when
            // it looks along the path, so only the positions match.
            return Make(target, duration, tw =>
            {
                List<Vector3> pts = new List<Vector3> { target.position };
                pts.AddRange(path);
                int per = pathType == PathType.CatmullRom ? Math.Max(1, resolution) : 1;
                List<Vector3> samples = new List<Vector3>();
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    for (int k = 0; k < per; k++)
                    {
                        samples.Add(pathType == PathType.CatmullRom ? CatmullRom(pts, i, k / (float)per) : pts[i]);
                    }
                }
                samples.Add(pts[pts.Count - 1]);
                float[] cum = new float[samples.Count];
                for (int i = 1; i < samples.Count; i++)
                {
                    cum[i] = cum[i - 1] + (samples[i] - samples[i - 1]).magnitude;
                }
                float total = cum[cum.Length - 1];
                return v =>
                {
                    float d = v * total;
                    int i = 1;
                    while (i < cum.Length - 1 && cum[i] < d)
                    {
                        i++;
                    }
                    if (i >= cum.Length)
                    {
                        target.position = samples[0];
                        return;
                    }
                    float seg = cum[i] - cum[i - 1];
                    float t = seg > 0 ? (d - cum[i - 1]) / seg : 1f;
                    target.position = samples[i - 1] + (samples[i] - samples[i - 1]) * t;
                };
            });
        }

        // ---- Other components ----

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, duration, tw =>
            {
                Vector2 s = target.sizeDelta;
                return v => target.sizeDelta = s + (endValue - s) * v;
            });
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
            => F(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration);

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration)
            => F(target, () => target.verticalNormalizedPosition, x => target.verticalNormalizedPosition = x, endValue, duration);

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration)
            => F(target, () => target.horizontalNormalizedPosition, x => target.horizontalNormalizedPosition = x, endValue, duration);

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
            => F(target, () => target.fillAmount, x => target.fillAmount = x, Math.Clamp(endValue, 0f, 1f), duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => Fade(target, () => target.color, x => target.color = x, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => Fade(target, () => target.color, x => target.color = x, endValue, duration);

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => Col(target, () => target.color, x => target.color = x, endValue, duration);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => Col(target, () => target.color, x => target.color = x, endValue, duration);

        // ---- Control by target (DOTween's rule: the tweens whose target is this very component) ----

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);

        public static int DOPause(this Component target) => DOTween.Pause(target);

        public static int DOPlay(this Component target) => DOTween.Play(target);

        // ---- Builders ----

        private static Tweener Make(object target, float duration, Func<Tweener, Action<float>> setup)
        {
            return new Tweener(target, duration, setup);
        }

        private static Tweener F(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration)
        {
            return Make(target, duration, tw =>
            {
                float s = get();
                return v => set(s + (end - s) * v);
            });
        }

        private static Tweener V3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, bool snapping)
        {
            return Make(target, duration, tw =>
            {
                Vector3 s = get();
                return v => set(Snap(s + (end - s) * v, snapping));
            });
        }

        // One axis; the other axes are read fresh each step (DOTween's AxisConstraint).
        private static Tweener Axis(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, int axis, float end, float duration, bool snapping)
        {
            return Make(target, duration, tw =>
            {
                float s = Get(get(), axis);
                return v =>
                {
                    float x = s + (end - s) * v;
                    set(With(get(), axis, snapping ? MathF.Round(x) : x));
                };
            });
        }

        private static Tweener By(object target, Vector3 by, float duration, Action<Vector3> add)
        {
            return Make(target, duration, tw =>
            {
                Vector3 last = Vector3.zero;
                return v =>
                {
                    Vector3 x = by * v;
                    add(x - last);
                    last = x;
                };
            });
        }

        private static Tweener Fade(object target, DOGetter<Color> get, DOSetter<Color> set, float end, float duration)
        {
            return Make(target, duration, tw =>
            {
                float s = get().a;
                return v =>
                {
                    Color c = get();
                    c.a = s + (end - s) * v;
                    set(c);
                };
            });
        }

        private static Tweener Col(object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float duration)
        {
            return Make(target, duration, tw =>
            {
                Color s = get();
                return v => set(new Color(s.r + (end.r - s.r) * v, s.g + (end.g - s.g) * v, s.b + (end.b - s.b) * v, s.a + (end.a - s.a) * v));
            });
        }

        private static Tweener Rotate(object target, DOGetter<Quaternion> get, DOSetter<Quaternion> set, Vector3 end, float duration, RotateMode mode)
        {
            return Make(target, duration, tw =>
            {
                Quaternion sq = get();
                if (mode == RotateMode.LocalAxisAdd)
                {
                    return v => set(sq * Quaternion.Euler(end * v));
                }
                if (mode == RotateMode.WorldAxisAdd)
                {
                    return v => set(Quaternion.Euler(end * v) * sq);
                }
                Vector3 s = sq.eulerAngles;
                Vector3 change = end - s;
                if (mode == RotateMode.Fast)
                {
                    change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
                }
                return v => set(Quaternion.Euler(s + change * v));
            });
        }

        // DOTween's punch: out to the punch, back past the start by the elasticity, smaller each time, then home.
        private static Tweener Punch(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            elasticity = Math.Clamp(elasticity, 0f, 1f);
            float strength = punch.magnitude;
            int n = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / n;
            Vector3[] tos = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                tos[i] = i == 0 ? punch : i % 2 != 0 ? -ClampMagnitude(punch, strength * elasticity) : ClampMagnitude(punch, strength);
                strength -= decay;
            }
            return Segments(target, get, set, tos, Fractions(n, true), duration);
        }

        // DOTween's shake: each step turns about 180 degrees (plus randomness) in the XY plane; a fixed seed keeps runs repeatable.
        private static Tweener Shake(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, float duration, Vector3 strength, bool vectorBased, int vibrato, float randomness, bool fadeOut)
        {
            float magnitude = vectorBased ? strength.magnitude : strength.x;
            int n = Math.Max(2, (int)(vibrato * duration));
            float decay = magnitude / n;
            // DOTween takes the first angle and each later turn from UnityEngine.Random, so every
            // shake differs. Here the seed is the step count n, so shakes with the same n and
            // randomness trace the same directions each time.
            System.Random rnd = new System.Random(n);
            float angle = (float)(rnd.NextDouble() * 360.0);
            Vector3[] tos = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                if (i > 0)
                {
                    angle = angle - 180f + (float)(rnd.NextDouble() * 2.0 - 1.0) * randomness;
                }
                float rad = angle * MathF.PI / 180f;
                Vector3 to = new Vector3(MathF.Cos(rad) * magnitude, MathF.Sin(rad) * magnitude, 0f);
                if (vectorBased)
                {
                    to = new Vector3(Math.Clamp(to.x, -MathF.Abs(strength.x), MathF.Abs(strength.x)), Math.Clamp(to.y, -MathF.Abs(strength.y), MathF.Abs(strength.y)), 0f);
                }
                tos[i] = to;
                if (fadeOut)
                {
                    magnitude -= decay;
                }
            }
            return Segments(target, get, set, tos, Fractions(n, fadeOut), duration);
        }

        // Offsets from the start value, one segment each, eased within the segment (DOTween's array tweens).
        private static Tweener Segments(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3[] tos, float[] fractions, float duration)
        {
            Tweener tween = Make(target, duration, tw =>
            {
                Vector3 s = get();
                return v =>
                {
                    float acc = 0;
                    for (int i = 0; i < tos.Length; i++)
                    {
                        if (v <= acc + fractions[i] || i == tos.Length - 1)
                        {
                            float p = fractions[i] > 0 ? Math.Clamp((v - acc) / fractions[i], 0f, 1f) : 1f;
                            Vector3 from = i == 0 ? Vector3.zero : tos[i - 1];
                            set(s + from + (tos[i] - from) * tw.Eased(p));
                            return;
                        }
                        acc += fractions[i];
                    }
                };
            });
            tween.segmented = true;
            return tween;
        }

        // Segment lengths: growing ones (i + 1) as DOTween's punch and fading shake use, else equal.
        private static float[] Fractions(int n, bool growing)
        {
            float[] f = new float[n];
            float sum = growing ? n * (n + 1) / 2f : n;
            for (int i = 0; i < n; i++)
            {
                f[i] = (growing ? i + 1 : 1) / sum;
            }
            return f;
        }

        private static Vector3 CatmullRom(List<Vector3> p, int i, float t)
        {
            Vector3 p0 = p[Math.Max(i - 1, 0)], p1 = p[i], p2 = p[i + 1], p3 = p[Math.Min(i + 2, p.Count - 1)];
            float t2 = t * t, t3 = t2 * t;
            return (p1 * 2f + (p2 - p0) * t + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * t2 + (p1 * 3f - p0 - p2 * 3f + p3) * t3) * 0.5f;
        }

        private static float Shortest(float a)
        {
            a %= 360f;
            return a > 180f ? a - 360f : a < -180f ? a + 360f : a;
        }

        private static Vector3 ClampMagnitude(Vector3 v, float max)
        {
            float m = v.magnitude;
            return m > max && m > 0 ? v * (max / m) : v;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        }

        private static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;

        private static Vector3 With(Vector3 v, int axis, float x)
        {
            if (axis == 0)
            {
                v.x = x;
            }
            else if (axis == 1)
            {
                v.y = x;
            }
            else
            {
                v.z = x;
            }
            return v;
        }
    }
}
