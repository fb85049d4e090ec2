// Stand-in for DOTween's ease functions: maps the linear progress of one loop (0..1) to the eased
// progress, with the tween's easeOvershootOrAmplitude for the Back and Elastic eases, or its
// AnimationCurve when one is set.
using System;

namespace DG.Tweening
{
    internal static class Easing
    {
        private const float HalfPi = (float)(Math.PI / 2);

        internal static float Evaluate(Tween tween, float t)
        {
            if (tween.easeCurve != null)
            {
                // The curve is read at t itself. The real DOTween scales t by the time of the
                // curve's last key, so a curve that does not end at time 1 plays differently.
                return tween.easeCurve.Evaluate(t);
            }
            float s = tween.easeOvershootOrAmplitude;
            switch (tween.ease)
            {
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine:
                    return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.OutCubic:
                    t -= 1f;
                    return t * t * t + 1f;
                case Ease.InOutCubic:
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * t * t * t;
                    }
                    t -= 2f;
                    return 0.5f * (t * t * t + 2f);
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.InCirc:
                    return -((float)Math.Sqrt(1f - t * t) - 1f);
                case Ease.OutCirc:
                    t -= 1f;
                    return (float)Math.Sqrt(1f - t * t);
                case Ease.InBack:
                    return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    t *= 2f;
                    if (t < 1f)
                    {
                        return 0.5f * (t * t * ((s + 1f) * t - s));
                    }
                    t -= 2f;
                    return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
                case Ease.OutBounce:
                    return Bounce(t);
                case Ease.OutElastic:
                    return Elastic(t, s);
                default:
                    return t;
            }
        }

        private static float Bounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        // Amplitude a (at least 1) and the usual period of 0.3.
        private static float Elastic(float t, float a)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            const float period = 0.3f;
            float shift;
            if (a < 1f)
            {
                a = 1f;
                shift = period / 4f;
            }
            else
            {
                shift = period / (float)(2 * Math.PI) * (float)Math.Asin(1f / a);
            }
            return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - shift) * (2 * Math.PI) / period) + 1f;
        }
    }
}
