/*
 * Wraps an action with a settable integer priority, 0 by default, so it can be queued in a
 * concurrent priority queue.
 */
using System;
using ConcurrentPriorityQueue.Core;

namespace ZalvoTec.Core.Utils
{
    public class PrioritizedAction : IHavePriority<int>
    {
        public int Priority { get; set; }
        public Action JobAction { get; }
        
        public PrioritizedAction(Action jobAction)
        {
            JobAction = jobAction;
        }
    }
}
