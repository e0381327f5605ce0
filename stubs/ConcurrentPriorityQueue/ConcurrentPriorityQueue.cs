// Stand-in for the ConcurrentPriorityQueue package, which no registry here serves: only the
// members that ZalvoTec.Core calls, written from those callers.
using System.Collections.Generic;
using System.Linq;
using ConcurrentPriorityQueue.Core;

namespace ConcurrentPriorityQueue.Core
{
    public interface IHavePriority<out TPriority>
    {
        TPriority Priority { get; }
    }
}

namespace ConcurrentPriorityQueue
{
    /// <summary>
    /// Thread-safe queue that hands out the item of the highest priority first, and items of one
    /// priority in the order they came.
    /// </summary>
    public class ConcurrentPriorityByIntegerQueue<T> where T : IHavePriority<int>
    {
        private readonly SortedDictionary<int, Queue<T>> _queues = new SortedDictionary<int, Queue<T>>();

        public void Enqueue(T item)
        {
            lock (_queues)
            {
                if (!_queues.TryGetValue(item.Priority, out var queue))
                    _queues.Add(item.Priority, queue = new Queue<T>());
                queue.Enqueue(item);
            }
        }

        public bool TryTake(out T item)
        {
            lock (_queues)
            {
                foreach (var pair in _queues.Reverse())
                {
                    item = pair.Value.Dequeue();
                    if (pair.Value.Count == 0) _queues.Remove(pair.Key);
                    return true;
                }

                item = default;
                return false;
            }
        }
    }
}
