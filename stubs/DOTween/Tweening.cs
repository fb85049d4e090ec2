// Stand-in for the plug-ins behind DOTween's shortcuts: a Tweener reads its start value when it
// starts and sets its target's value between start and end on each frame (rotations the short
// way, "By" tweens adding their change to whatever else moves the target, shakes around the
// start value and back).
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Tweening
    {
        private static readonly System.Random random = new System.Random();

        internal static T Setup<T, TValue>(T tweener, object target, float duration, DOGetter<TValue> getter, DOSetter<TValue> setter, TValue endValue, Func<TValue, TValue, float, TValue> lerp) where T : Tweener
        {
            TValue start = default(TValue);
            tweener.startup = () => { start = getter(); };
            tweener.apply = p => setter(lerp(start, endValue, p));
            return Register(tweener, target, duration);
        }

        internal static Tweener To<TValue>(object target, float duration, DOGetter<TValue> getter, DOSetter<TValue> setter, TValue endValue, Func<TValue, TValue, float, TValue> lerp)
        {
            return Setup(new Tweener(), target, duration, getter, setter, endValue, lerp);
        }

        internal static Tweener Rotate(object target, float duration, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue)
        {
            Tweener tweener = new Tweener();
            Vector3 start = Vector3.zero;
            Vector3 end = Vector3.zero;
            tweener.startup = () =>
            {
                start = getter();
                end = start + new Vector3(Mathf.DeltaAngle(start.x, endValue.x), Mathf.DeltaAngle(start.y, endValue.y), Mathf.DeltaAngle(start.z, endValue.z));
            };
            tweener.apply = p => setter(Vector3.LerpUnclamped(start, end, p));
            return Register(tweener, target, duration);
        }

        internal static Tweener By(object target, float duration, Vector3 change, Action<Vector3> add)
        {
            Tweener tweener = new Tweener();
            Vector3 applied = Vector3.zero;
            tweener.startup = () => { };
            tweener.apply = p =>
            {
                Vector3 now = change * p;
                add(now - applied);
                applied = now;
            };
            return Register(tweener, target, duration);
        }

        // Swings to alternate sides vibrato times a second, each swing up to strength (less by up
        // to randomness/180 of it), shrinking to nothing when fadeOut is set, and ends at the start.
        internal static Tweener Shake(object target, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut, DOGetter<Vector3> getter, DOSetter<Vector3> setter)
        {
            int steps = Math.Max(2, (int)Math.Round(vibrato * duration));
            // Here randomness only shrinks the size of each swing on each axis, and the swings
            // keep one line; in DOTween, randomness is an angle in degrees by which the direction
            // of each shake step may turn.
            float spread = Mathf.Clamp(randomness, 0f, 180f) / 180f;
            Vector3[] points = new Vector3[steps + 1];
            for (int i = 1; i < steps; i++)
            {
                float size = (fadeOut ? (steps - i) / (float)steps : 1f) * (i % 2 == 0 ? -1f : 1f);
                points[i] = new Vector3(strength.x * Jitter(spread), strength.y * Jitter(spread), strength.z * Jitter(spread)) * size;
            }
            Tweener tweener = new Tweener();
            tweener.ease = Ease.Linear;
            Vector3 origin = Vector3.zero;
            tweener.startup = () => { origin = getter(); };
            tweener.apply = p =>
            {
                float at = Mathf.Clamp01(p) * steps;
                int i = Math.Min((int)at, steps - 1);
                setter(origin + Vector3.LerpUnclamped(points[i], points[i + 1], at - i));
            };
            return Register(tweener, target, duration);
        }

        internal static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static int Lerp(int a, int b, float t)
        {
            return (int)Math.Round(a + (b - a) * t);
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return a + (b - a) * t;
        }

        private static float Jitter(float spread)
        {
            return 1f - spread * (float)random.NextDouble();
        }

        private static T Register<T>(T tweener, object target, float duration) where T : Tweener
        {
            tweener.target = target;
            tweener.duration = duration;
            return DOTween.Register(tweener);
        }
    }
}
