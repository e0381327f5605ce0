/*
 * Sets the body type from a provider type. Post queues actions to run later, when PostStep drains
 * the queue on the calling thread.
 */
using System;
using System.Drawing;
using nkast.Aether.Physics2D.Dynamics;
using ConcurrentPriorityQueue;
using ZalvoTec.Core.Abstractions.Interfaces;
using ZalvoTec.Core.Utils;

namespace ZalvoTec.Core.Abstractions
{
    public abstract class BaseGameUnit<TBodyType>
        : BaseGameUnit, IBaseGameUnit<TBodyType> where TBodyType : IBodyTypeProvider, new()
    {
        private ConcurrentPriorityByIntegerQueue<PrioritizedAction> PostStepQueue { get; }

        protected BaseGameUnit(SizeF size) : base(size)
        {
            BodyType = new TBodyType().Value;
            PostStepQueue = new ConcurrentPriorityByIntegerQueue<PrioritizedAction>();
        }

        /// <summary>
        /// Runs every queued action, including any enqueued while draining, until TryTake finds the
        /// queue empty.
        /// </summary>
        public virtual void PostStep()
        {
            while (PostStepQueue.TryTake(out var item)) item.JobAction();
        }

        protected void Post(Action action)
        {
            PostStepQueue.Enqueue(new PrioritizedAction(action) {Priority = 1});
        }
    }
}
