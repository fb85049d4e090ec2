// Stand-in for the Unity engine's yield instructions (WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction), Coroutine and AsyncOperation. StandInPlayerLoop resumes the coroutine
// that yields one of them when its wait is over; a CustomYieldInstruction is an IEnumerator, so it
// runs as a nested routine until keepWaiting turns false.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal StandInPlayerLoop.WaitKind m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitTime;
        internal object m_WaitObject;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        private volatile bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_IsDone ? 1f : 0f; }
        }

        internal void Complete()
        {
            m_IsDone = true;
        }
    }
}
