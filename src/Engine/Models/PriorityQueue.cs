using System.Collections;
using System.Collections.Generic;

namespace Engine.Models
{
    /// <summary>
    /// A queue kept sorted by a comparer: Dequeue takes the smallest item, and equal items leave in
    /// the order they came. List shows the items in that order.
    /// </summary>
    public class PriorityQueue<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();
        private readonly IComparer<T> _comparer;

        public PriorityQueue(IComparer<T> comparer)
        {
            _comparer = comparer;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public IList<T> List
        {
            get { return _items.AsReadOnly(); }
        }

        public void Enqueue(T item)
        {
            // Inserted after every item that does not sort after it, so ties stay first in, first
            // out.
            int index = _items.Count;
            while (index > 0 && _comparer.Compare(_items[index - 1], item) > 0)
            {
                index--;
            }
            _items.Insert(index, item);
        }

        public T Dequeue()
        {
            T item = _items[0];
            _items.RemoveAt(0);
            return item;
        }

        public bool Remove(T item)
        {
            return _items.Remove(item);
        }

        /// <summary>
        /// Walks a copy, so the queue may change while it is walked.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return new List<T>(_items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
