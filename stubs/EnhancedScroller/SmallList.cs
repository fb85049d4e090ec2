// Stand-in for EnhancedUI.SmallList<T> (the EnhancedScroller add-on's list): a growable list
// with a public Count.
using System;

namespace EnhancedUI
{
    public class SmallList<T>
    {
        public T[] data = new T[0];
        public int Count;

        /// <summary>
        /// Indexes are checked against Count here; EnhancedScroller's SmallList reads its array
        /// directly, limited only by the array's length.
        /// </summary>
        public T this[int i]
        {
            get
            {
                CheckIndex(i);
                return data[i];
            }
            set
            {
                CheckIndex(i);
                data[i] = value;
            }
        }

        public void Add(T item)
        {
            Insert(item, Count);
        }

        public void Insert(T item, int index)
        {
            if (index < 0 || index > Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (Count == data.Length)
            {
                Array.Resize(ref data, Math.Max(4, data.Length * 2));
            }
            Array.Copy(data, index, data, index + 1, Count - index);
            data[index] = item;
            Count++;
        }

        public T RemoveAt(int index)
        {
            CheckIndex(index);
            T item = data[index];
            Array.Copy(data, index + 1, data, index, Count - index - 1);
            Count--;
            data[Count] = default(T);
            return item;
        }

        public void Clear()
        {
            Array.Clear(data, 0, data.Length);
            Count = 0;
        }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
        }
    }
}
