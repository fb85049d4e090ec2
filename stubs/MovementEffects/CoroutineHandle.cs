// Stand-in for MEC's (MovementEffects) CoroutineHandle: names one coroutine that
// Timing.RunCoroutine started; the default handle names none.
using System;

namespace MovementEffects
{
    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        private readonly int key;

        internal CoroutineHandle(int key)
        {
            this.key = key;
        }

        internal int Key
        {
            get { return key; }
        }

        public bool Equals(CoroutineHandle other)
        {
            return key == other.key;
        }

        public override bool Equals(object other)
        {
            return other is CoroutineHandle && Equals((CoroutineHandle)other);
        }

        public override int GetHashCode()
        {
            return key;
        }

        public static bool operator ==(CoroutineHandle a, CoroutineHandle b)
        {
            return a.key == b.key;
        }

        public static bool operator !=(CoroutineHandle a, CoroutineHandle b)
        {
            return a.key != b.key;
        }
    }
}
