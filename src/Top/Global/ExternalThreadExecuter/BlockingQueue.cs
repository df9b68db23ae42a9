/*
 * A thread-safe queue where every operation takes a lock on the inner Queue<T>. It does not block:
 * Dequeue on an empty queue throws InvalidOperationException. Enumeration consumes items, so a
 * foreach drains the queue and ends with that exception rather than finishing normally.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brarorix.Top.Global.ExternalThreadExecuter
{
    public class BlockingQueue<T> : IEnumerable<T>
    {
        /// <summary>
        /// Serves as both the storage and the lock object for every member.
        /// </summary>
        private readonly Queue<T> queue = new Queue<T>();

        public int Count()
        {
            lock (queue)
            {
                return queue.Count;
            }
        }

        public T Dequeue()
        {
            lock (queue)
            {
                return queue.Dequeue();
            }
        }

        public void Enqueue(T data)
        {
            if (data is null)
            {
                throw new ArgumentNullException("data");
            }
            lock (queue)
            {
                queue.Enqueue(data);
            }
        }

        public void Clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }

        /// <summary>
        /// The loop has no exit of its own. It stops only when Dequeue throws on an empty queue,
        /// and each item it yields is removed from the queue.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            while (true)
            {
                yield return Dequeue();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<T>)this).GetEnumerator();
        }
    }
}
