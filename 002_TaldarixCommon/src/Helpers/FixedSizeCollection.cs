/*
 * Keeps the last Size items in a ring buffer, overwriting the oldest item once the buffer is full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.Common.Helpers
{

    /// <remarks>
    /// When the collection is not full, it returns in the order it was inserted, but once the collection is full the order is unstable. 
    /// </remarks>
    public class FixedSizeCollection<T> : IEnumerable<T>
    {
        private T[] _items;
        private int _nextPosition;
        public int Size { get; set; }
        public int Count { get; set; }

        public FixedSizeCollection(int size)
        {
            Size = size;
            Count = 0;
            _items = new T[size];
            _nextPosition = 0;
        }

        /// <summary>
        /// With Size 3, adding a, b, c and d leaves the array as d, b, c, with the next position at
        /// 1 and Count at 3.
        /// </summary>
        public void Add(T item)
        {
            _items[_nextPosition] = item;
            _nextPosition = ++_nextPosition % Size;
            Count = Math.Min(++Count, Size);
        }

        /// <summary>
        /// Scans only the first Count slots of the backing array.
        /// </summary>
        public bool Contains(T item)
        {
            return _items.Take(Count).Contains(item);
        }

        /// <summary>
        /// Yields slots 0 to Count-1 in array order, so the example above enumerates d, b, c.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return _items[i];
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return _items[i];
        }
    }
}
