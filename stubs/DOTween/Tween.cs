// Stand-in for DOTween's Tween, Tweener and Sequence: a tween waits out its delay, then plays its
// loops (Restart, Yoyo or Incremental) over its duration, easing each loop, and fires OnStart when
// it starts and OnComplete when it ends, after which it is killed. A Sequence plays the tweens and
// callbacks placed on its own timeline. Top-level tweens are advanced by DOTween's hidden
// component each frame (see DOTween.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float easeOvershootOrAmplitude = 1.70158f;

        internal Ease ease;
        internal AnimationCurve easeCurve;
        internal object target;
        internal object id;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal Sequence parent;

        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal float delayElapsed;
        internal float elapsed;
        private bool rendered;
        private bool passCompleted;

        // Loops of -1 repeat forever, except inside a Sequence, where they play once.
        internal int LoopCount
        {
            get { return loops < 0 && parent != null ? 1 : loops; }
        }

        internal float FullDuration
        {
            get { return LoopCount < 0 ? float.PositiveInfinity : duration * LoopCount; }
        }

        // Time the tween takes on a parent Sequence's timeline.
        internal float Span
        {
            get { return delay + duration * LoopCount; }
        }

        internal abstract void Startup();

        // Applies the eased progress (0..1 for one loop; more for Incremental loops).
        internal abstract void Apply(float progress, bool callbacks);

        // Puts the content back to its state at the start of a loop.
        internal abstract void RewindContent();

        // Called by DOTween each frame for a playing top-level tween.
        internal void Update(float deltaTime)
        {
            if (delayElapsed < delay)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < delay)
                {
                    return;
                }
                deltaTime = delayElapsed - delay;
                delayElapsed = delay;
            }
            Start(true);
            if (active)
            {
                MoveTo(Math.Min(elapsed + deltaTime, FullDuration), true);
                CompleteIfAtEnd();
            }
        }

        internal void Start(bool callbacks)
        {
            if (started)
            {
                return;
            }
            started = true;
            Startup();
            if (callbacks)
            {
                DOTween.Fire(onStart);
            }
        }

        internal void CompleteIfAtEnd()
        {
            if (active && elapsed >= FullDuration)
            {
                active = false;
                DOTween.Fire(onComplete);
                Kill();
            }
        }

        // Jumps to the end; OnComplete fires, the callbacks nested in a Sequence only if asked.
        internal void Complete(bool withCallbacks)
        {
            if (!active || parent != null || LoopCount < 0)
            {
                return;
            }
            Start(true);
            delayElapsed = delay;
            MoveTo(FullDuration, withCallbacks);
            CompleteIfAtEnd();
        }

        internal void Kill()
        {
            active = false;
            playing = false;
            Sequence sequence = this as Sequence;
            if (sequence != null)
            {
                sequence.KillNested();
            }
        }

        internal void Restart()
        {
            delayElapsed = 0f;
            RewindNested();
            playing = true;
        }

        // Goes to a time past the delay (loops included), stepping through each loop end so that
        // a Sequence fires the callbacks it passes.
        internal void MoveTo(float to, bool callbacks)
        {
            int from = LoopAt(elapsed);
            int toLoop = LoopAt(to);
            if (toLoop - from > 1000)
            {
                from = toLoop - 1000;
            }
            while (from < toLoop)
            {
                Render(from, 1f, callbacks);
                from++;
                if (loopType != LoopType.Yoyo)
                {
                    RewindContent();
                }
            }
            elapsed = to;
            Render(toLoop, duration <= 0f ? 1f : Mathf.Clamp01((to - toLoop * duration) / duration), callbacks);
        }

        private int LoopAt(float time)
        {
            int count = LoopCount;
            if (duration <= 0f)
            {
                return Math.Max(count - 1, 0);
            }
            int loop = (int)Math.Floor(time / duration);
            return count > 0 && loop >= count ? count - 1 : loop;
        }

        private void Render(int loop, float position, bool callbacks)
        {
            rendered = true;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                position = 1f - position;
            }
            float progress = Easing.Evaluate(this, position);
            if (loopType == LoopType.Incremental)
            {
                progress += loop;
            }
            Apply(progress, callbacks);
        }

        // Called by the parent Sequence with the time since the tween's place on its timeline.
        internal void GotoNested(float time, bool callbacks)
        {
            float to = time - delay;
            if (to < 0f)
            {
                if (!started)
                {
                    return;
                }
                to = 0f;
            }
            to = Math.Min(to, FullDuration);
            if (started && rendered && to == elapsed)
            {
                return;
            }
            Start(callbacks);
            MoveTo(to, callbacks);
            if (to < FullDuration)
            {
                passCompleted = false;
            }
            else if (!passCompleted)
            {
                passCompleted = true;
                if (callbacks)
                {
                    DOTween.Fire(onComplete);
                }
            }
        }

        internal void RewindNested()
        {
            if (started)
            {
                MoveTo(0f, false);
                passCompleted = false;
                RewindContent();
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal Tweener()
        {
            ease = Ease.OutQuad;
        }

        internal override void Startup()
        {
            startup();
        }

        internal override void Apply(float progress, bool callbacks)
        {
            apply(progress);
        }

        internal override void RewindContent()
        {
            apply(0f);
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            internal float time;
            internal Tween tween;
            internal TweenCallback callback;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastAppended;
        private float played = -1f;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void InsertAt(float time, Tween tween, TweenCallback callback)
        {
            if (tween != null)
            {
                tween.parent = this;
                duration = Math.Max(duration, time + tween.Span);
            }
            else
            {
                duration = Math.Max(duration, time);
            }
            int index = items.Count;
            while (index > 0 && items[index - 1].time > time)
            {
                index--;
            }
            items.Insert(index, new Item { time = time, tween = tween, callback = callback });
        }

        internal void AppendTween(Tween tween)
        {
            lastAppended = duration;
            InsertAt(duration, tween, null);
        }

        internal void JoinTween(Tween tween)
        {
            InsertAt(lastAppended, tween, null);
        }

        internal void Prepend(float interval)
        {
            foreach (Item item in items)
            {
                item.time += interval;
            }
            lastAppended += interval;
            duration += interval;
        }

        internal void KillNested()
        {
            foreach (Item item in items)
            {
                if (item.tween != null)
                {
                    item.tween.Kill();
                }
            }
        }

        internal override void Startup()
        {
        }

        // Plays the timeline from where it was to the new place: forwards in order, backwards in
        // reverse order; a callback fires when the play head passes it.
        internal override void Apply(float progress, bool callbacks)
        {
            float now = Mathf.Clamp(progress * duration, 0f, duration);
            if (now >= played)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item item = items[i];
                    if (item.time > now)
                    {
                        break;
                    }
                    if (item.tween != null)
                    {
                        item.tween.GotoNested(now - item.time, callbacks);
                    }
                    else if (item.time > played && callbacks)
                    {
                        DOTween.Fire(item.callback);
                    }
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    Item item = items[i];
                    if (item.tween != null && item.time <= played)
                    {
                        item.tween.GotoNested(now - item.time, callbacks);
                    }
                    else if (item.tween == null && item.time < played && item.time >= now && callbacks)
                    {
                        DOTween.Fire(item.callback);
                    }
                }
            }
            played = now;
        }

        internal override void RewindContent()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (items[i].tween != null)
                {
                    items[i].tween.RewindNested();
                }
            }
            played = -1f;
        }
    }
}
