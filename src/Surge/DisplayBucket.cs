/*
 * Preallocates a fixed number of T objects and hands them out from a stack: Get pops one and
 * resets it through IBucket, Pool pushes one back, and Count reports how many are free.
 */
using System.Collections.Generic;

namespace Surge
{
    public class DisplayBucket<T> where T : new()
    {
        private Stack<T> pool;
        private T[] list;


        public DisplayBucket(int size)
        {
            list = new T[size];
            pool = new Stack<T>(size);
            for (int i = 0; i < size; i++)
            {
                list[i] = new T();
                pool.Push(list[i]);
            }

            pool.Peek();
        }

        public T Get()
        {
            // Pop throws once every object is out, because the bucket never makes more than the
            // constructor did; the IBucket cast throws if T does not implement it.
            T current = pool.Pop();
            ((IBucket)current).Reset();
            return current;
        }

        public void Pool(T item)
        {
            pool.Push(item);
        }

        public int Count
        {
            get { return pool.Count; }

        }
    }
}
