/*
 * Hands out a fixed snapshot of items in endless round-robin order through Dequeue, which never
 * removes anything; the indexer and enumeration ignore that position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoTec.Core.Skia.Utils
{
    public class CircularQueue<T> : IEnumerable<T>
    {
        private readonly T[] _items;

        public int Count => _items.Length;

        public T this[int index] { get => _items[index]; }

        /// <summary>
        /// Starts at -1 so the first Dequeue lands on index 0.
        /// </summary>
        private int _current = -1;

        public CircularQueue(IEnumerable<T> items)
        {
            _items = items.ToArray();
        }

        public T Dequeue()
        {
            if (_items.Any())
            {
                // With three items, successive calls return indices 0, 1, 2, 0, and so on.
                if (++_current == _items.Length)
                {
                    _current = 0;
                }
                return _items[_current];
            }

            // With no items, every call returns default(T).
            return default;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
