using System.Collections.Generic;

namespace Assets.Scripts.Logic.Utility
{
    /// <summary>
    /// A first-in first-out queue shared between the network threads and the main thread; every
    /// call takes the queue's lock. The capacity is the starting size only: Push always succeeds.
    /// </summary>
    public class SafeQueue<T>
    {
        private readonly Queue<T> mQueue;

        public SafeQueue(int capacity)
        {
            mQueue = new Queue<T>(capacity);
        }

        public bool Push(T item)
        {
            lock (mQueue)
            {
                mQueue.Enqueue(item);
            }
            return true;
        }

        /// <summary>
        /// Takes the oldest item; false, with item set to default, when the queue is empty.
        /// </summary>
        public bool Pop(out T item)
        {
            lock (mQueue)
            {
                if (mQueue.Count > 0)
                {
                    item = mQueue.Dequeue();
                    return true;
                }
            }
            item = default(T);
            return false;
        }

        public int Count()
        {
            lock (mQueue)
            {
                return mQueue.Count;
            }
        }
    }
}
