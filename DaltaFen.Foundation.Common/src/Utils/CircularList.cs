/*
 * Keeps a bounded window of items in a queue: each Add enqueues and then drops the oldest items
 * until the count fits capacity, and enumeration runs from oldest to newest.
 */
using System.Collections;
using System.Collections.Generic;

namespace DaltaFen.Foundation.Common.Utils
{
    /// <summary>
    /// Keeps the last <c>capacity</c> added items, oldest first.
    /// </summary>
    public class CircularList<T> : IEnumerable<T>
    {
        private readonly int capacity;
        private readonly Queue<T> items;

        public CircularList(int capacity)
        {
            this.capacity = capacity;
            items = new Queue<T>(capacity);
        }

        public void Add(T item)
        {
            items.Enqueue(item);
            // With capacity 3, adding 1, 2, 3 and 4 leaves 2, 3 and 4; with capacity 0 each item
            // is dropped as soon as it is added.
            while (items.Count > capacity)
                items.Dequeue();
        }

        public void Add(IEnumerable<T> sequence)
        {
            foreach (var item in sequence)
                Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
