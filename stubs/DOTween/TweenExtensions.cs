// Stand-in for DOTween's TweenExtensions: control of one tween (kill, complete, rewind, play, go
// to a time, whether it plays, a wait for its end in an engine coroutine).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t)
        {
            if (t != null && t.parent == null)
            {
                t.Kill();
            }
        }

        public static void Complete(this Tween t)
        {
            if (t != null)
            {
                t.Complete(false);
            }
        }

        // Goes back to the start, delay included, and pauses.
        public static void Rewind(this Tween t)
        {
            if (t != null && t.active && t.parent == null)
            {
                t.delayElapsed = 0f;
                t.RewindNested();
                t.playing = false;
            }
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null)
            {
                t.playing = true;
            }
            return t;
        }

        public static void Goto(this Tween t, float to, bool andPlay)
        {
            if (t == null || !t.active || t.parent != null)
            {
                return;
            }
            t.Start(false);
            t.delayElapsed = t.delay;
            t.MoveTo(Mathf.Clamp(to, 0f, t.FullDuration), false);
            t.playing = andPlay;
            t.CompleteIfAtEnd();
        }

        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            if (t == null)
            {
                return null;
            }
            DG.Tweening.Core.DOTweenComponent component = DOTween.Component();
            return component.StartCoroutine(component.WaitFor(t));
        }
    }
}
