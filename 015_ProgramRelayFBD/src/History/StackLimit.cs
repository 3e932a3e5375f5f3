/*
 * Last-in, first-out stack with a size cap, backed by a list whose end is the top. Push drops the
 * oldest items once the cap is exceeded, and Pop and Peek return the default value when the stack
 * is empty.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.History
{
    public class StackLimit<T>
    {
        private List<T> list;
        private int maxSize;

        public int Count
        {
            get { return list.Count; }
        }

        public StackLimit(int maxSize)
        {
            this.list = new List<T>();
            this.maxSize = maxSize;
        }

        public void Push(T obj)
        {
            // For example, with a cap of 2, pushing a, b, c leaves b, c.
            list.Add(obj);
            while (list.Count > maxSize) list.RemoveAt(0);
        }

        public T Pop()
        {
            int lastIndex = list.Count - 1;
            if (lastIndex < 0) return default(T);
            T res = list[lastIndex];
            list.RemoveAt(lastIndex);
            return res;
        }

        public T Peek()
        {
            int lastIndex = list.Count - 1;
            if (lastIndex < 0) return default(T);
            return list[lastIndex];
        }

        public void Clear()
        {
            list.Clear();
        }
    }
}
