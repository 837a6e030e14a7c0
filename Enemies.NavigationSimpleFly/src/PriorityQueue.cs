/*
 * A binary min-heap stored in a list. Enqueue appends and sifts up. Dequeue takes the root, moves
 * the last entry to the top and sifts down, so the lowest priority always comes out first. The
 * same item may be queued more than once.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace Enemies.NavigationSimpleFly
{
    public class PriorityQueue<T>
    {
        private readonly List<(T item, float priority)> _heap = new List<(T, float)>();

        public int Count => _heap.Count;

        public void Enqueue(T item, float priority)
        {
            _heap.Add((item, priority));
            HeapifyUp(_heap.Count - 1);
        }

        public T Dequeue()
        {
            if (_heap.Count == 0)
                throw new InvalidOperationException("PriorityQueue is empty");

            T result = _heap[0].item;
            // With one entry left, it is copied onto itself and removed, which leaves the list
            // empty; HeapifyDown then finds no children and stops.
            _heap[0] = _heap[_heap.Count - 1];
            _heap.RemoveAt(_heap.Count - 1);
            HeapifyDown(0);

            return result;
        }

        /// <summary>
        /// Scans every entry in a line and ignores heap order.
        /// </summary>
        public bool UnorderedContains(T item) => _heap.Exists(x => EqualityComparer<T>.Default.Equals(x.item, item));

        private void HeapifyUp(int index)
        {
          while (index > 0)
          {
              int parentIndex = (index - 1) / 2;
              // Equal priorities stop the climb, so ties do not keep insertion order. Example:
              // queue 5 and then 3; 3 lands at index 1, parent 0 holds 5, so they swap to give [3,
              // 5].
              if (_heap[index].priority >= _heap[parentIndex].priority)
                  break;

              (_heap[index], _heap[parentIndex]) = (_heap[parentIndex], _heap[index]);
              index = parentIndex;
          }
        }

        private void HeapifyDown(int index)
        {
            int lastIndex = _heap.Count - 1;
            while (true)
            {
                int leftChildIndex = 2 * index + 1;
                int rightChildIndex = 2 * index + 2;
                int smallestIndex = index;

                if (leftChildIndex <= lastIndex && _heap[leftChildIndex].priority < _heap[smallestIndex].priority)
                    smallestIndex = leftChildIndex;

                if (rightChildIndex <= lastIndex && _heap[rightChildIndex].priority < _heap[smallestIndex].priority)
                    smallestIndex = rightChildIndex;

                if (smallestIndex == index)
                    break;

                (_heap[index], _heap[smallestIndex]) = (_heap[smallestIndex], _heap[index]);
                index = smallestIndex;
            }
        }

        public void Clear() => _heap.Clear();
    }
}
