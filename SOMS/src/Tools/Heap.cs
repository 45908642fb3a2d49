using System;
using System.Collections.Generic;

namespace Tools
{
    /// <summary>
    /// A list kept as a binary heap: the least element by CompareTo stands at index 0.
    /// </summary>
    public class Heap<T> : List<T> where T : IComparable
    {
        public void Push(T item)
        {
            Add(item);
            SiftUp(Count - 1);
        }

        /// <summary>
        /// Puts the element at index back in heap order after its key changed, either way.
        /// </summary>
        public void Decreased(int index)
        {
            SiftDown(SiftUp(index));
        }

        public void HeapRemoveAt(int index)
        {
            int last = Count - 1;
            this[index] = this[last];
            RemoveAt(last);
            if (index < last) Decreased(index);
        }

        private int SiftUp(int i)
        {
            while (i > 0 && this[i].CompareTo(this[(i - 1) / 2]) < 0)
            {
                Swap(i, (i - 1) / 2);
                i = (i - 1) / 2;
            }
            return i;
        }

        private void SiftDown(int i)
        {
            while (true)
            {
                int least = i;
                for (int child = 2 * i + 1; child <= 2 * i + 2 && child < Count; child++)
                    if (this[child].CompareTo(this[least]) < 0) least = child;
                if (least == i) return;
                Swap(i, least);
                i = least;
            }
        }

        private void Swap(int a, int b)
        {
            T t = this[a];
            this[a] = this[b];
            this[b] = t;
        }
    }
}
