// Stand-in for DOTween's DOTween class: creates tweens and sequences, keeps the playing ones and
// advances them each frame from the Update of a hidden component of its own (made on first use,
// and again if destroyed), and controls tweens by target or id. A tween whose engine target was
// destroyed is dropped; an exception in a callback is logged and the tween goes on.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        // Kept as the game sets it; the engine stand-in's frames have no jitter to smooth.
        public static bool useSmoothDeltaTime;

        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent component;

        /// <summary>
        /// This stub takes none of the real Init's optional settings (recycling, safe mode, log
        /// behaviour) and returns nothing, where the real one returns an object for chaining
        /// further settings.
        /// </summary>
        public static void Init()
        {
            Component();
        }

        public static Sequence Sequence()
        {
            return Register(new Sequence());
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweening.Setup(new TweenerCore<float, float, FloatOptions>(), null, duration, getter, setter, endValue, Tweening.Lerp);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweening.Setup(new TweenerCore<Vector2, Vector2, VectorOptions>(), null, duration, getter, setter, endValue, Vector2.LerpUnclamped);
        }

        public static bool IsTweening(object targetOrId)
        {
            foreach (Tween tween in tweens)
            {
                if (tween.active && tween.parent == null && Matches(tween, targetOrId))
                {
                    return true;
                }
            }
            return false;
        }

        public static int Pause(object targetOrId)
        {
            return ForEach(targetOrId, t => t.playing = false);
        }

        public static int Restart(object targetOrId)
        {
            return ForEach(targetOrId, t => t.Restart());
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            return ForEach(targetOrId, t =>
            {
                if (complete)
                {
                    t.Complete(false);
                }
                t.Kill();
            });
        }

        internal static int Complete(object targetOrId, bool withCallbacks)
        {
            return ForEach(targetOrId, t => t.Complete(withCallbacks));
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            Component();
            tweens.Add(tween);
            return tween;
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
                Debug.LogException(e);
            }
        }

        internal static DOTweenComponent Component()
        {
            if (component == null)
            {
                GameObject holder = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(holder);
                component = holder.AddComponent<DOTweenComponent>();
            }
            return component;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || !tween.playing || tween.parent != null)
                {
                    continue;
                }
                UnityEngine.Object engineTarget = tween.target as UnityEngine.Object;
                if (!ReferenceEquals(engineTarget, null) && engineTarget == null)
                {
                    tween.Kill();
                    continue;
                }
                try
                {
                    tween.Update(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tween.Kill();
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static void Clear(DOTweenComponent destroyed)
        {
            if (!ReferenceEquals(destroyed, component))
            {
                return;
            }
            foreach (Tween tween in tweens)
            {
                tween.Kill();
            }
            tweens.Clear();
        }

        private static bool Matches(Tween tween, object targetOrId)
        {
            return tween == targetOrId || Equals(tween.target, targetOrId) || Equals(tween.id, targetOrId);
        }

        private static int ForEach(object targetOrId, Action<Tween> action)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && tween.parent == null && Matches(tween, targetOrId))
                {
                    action(tween);
                    count++;
                }
            }
            return count;
        }
    }
}
