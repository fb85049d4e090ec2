// Stand-in for MEC's (MovementEffects) Timing: runs IEnumerator<float> coroutines from the Update
// of its own hidden component (made on first use, and again if destroyed). A coroutine runs up to
// its first yield at once, then each frame when its wait is over: a yielded time (from
// WaitForSeconds) is the local time to resume at, WaitForOneFrame resumes on the next frame, and
// WaitUntilDone waits until another coroutine has finished. An exception ends the coroutine and
// is logged. Coroutines are not tied to the object that started them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        public const float WaitForOneFrame = float.NegativeInfinity;

        private sealed class Routine
        {
            internal int key;
            internal IEnumerator<float> body;
            internal float resumeAt;
            internal CoroutineHandle waitFor;
            internal bool done;
        }

        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<int, Routine> running = new Dictionary<int, Routine>();
        private static Timing instance;
        private static Routine current;
        private static int lastKey;
        private static float localTime;

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            if (instance == null)
            {
                GameObject holder = new GameObject("[Timing]");
                DontDestroyOnLoad(holder);
                instance = holder.AddComponent<Timing>();
            }
            Routine routine = new Routine { key = ++lastKey, body = coroutine };
            routines.Add(routine);
            running[routine.key] = routine;
            Run(routine);
            return new CoroutineHandle(routine.key);
        }

        public static int KillCoroutines(CoroutineHandle handle)
        {
            Routine routine;
            if (!running.TryGetValue(handle.Key, out routine))
            {
                return 0;
            }
            End(routine);
            return 1;
        }

        public static float WaitForSeconds(float waitTime)
        {
            return localTime + waitTime;
        }

        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            if (current == null || !running.ContainsKey(otherCoroutine.Key))
            {
                return 0f;
            }
            current.waitFor = otherCoroutine;
            return float.NaN;
        }

        private void Update()
        {
            localTime += Time.deltaTime;
            foreach (Routine routine in routines.ToArray())
            {
                if (routine.done)
                {
                    continue;
                }
                if (running.ContainsKey(routine.waitFor.Key) || (routine.waitFor.Key == 0 && routine.resumeAt > localTime))
                {
                    continue;
                }
                routine.waitFor = new CoroutineHandle();
                Run(routine);
            }
            routines.RemoveAll(r => r.done);
        }

        private void OnDestroy()
        {
            if (!ReferenceEquals(instance, this))
            {
                return;
            }
            routines.Clear();
            running.Clear();
            localTime = 0f;
        }

        private static void Run(Routine routine)
        {
            Routine outer = current;
            current = routine;
            try
            {
                if (!routine.body.MoveNext())
                {
                    End(routine);
                }
                else if (!float.IsNaN(routine.body.Current))
                {
                    routine.waitFor = new CoroutineHandle();
                    routine.resumeAt = routine.body.Current;
                }
            }
            catch (Exception e)
            {
                End(routine);
                Debug.LogException(e);
            }
            finally
            {
                current = outer;
            }
        }

        private static void End(Routine routine)
        {
            routine.done = true;
            running.Remove(routine.key);
        }
    }
}
