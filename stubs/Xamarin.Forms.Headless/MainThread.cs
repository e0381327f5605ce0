// Stand-in for the UI thread that the Android platform runs Xamarin.Forms on: one thread that
// runs posted work in order, with a SynchronizationContext so awaits come back to it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Xamarin.Forms.Headless
{
    /// <summary>
    /// An exception from posted work goes to HeadlessPlatform.OnUnhandledException and the loop
    /// goes on with the next action, whereas on Android an exception escaping the main thread's
    /// work ends the app.
    /// </summary>
    internal sealed class MainThread : SynchronizationContext
    {
        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly Thread _thread;

        /// <summary>Work queued or running.</summary>
        private int _pending;

        public MainThread()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "Forms main thread" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        public void Enqueue(Action action)
        {
            lock (_queue)
            {
                _queue.Enqueue(action);
                _pending++;
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>Blocks until nothing is queued or running.</summary>
        public void WaitIdle()
        {
            lock (_queue)
            {
                while (_pending > 0)
                    Monitor.Wait(_queue);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => HeadlessPlatform.Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        private void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action action;
                lock (_queue)
                {
                    while (_queue.Count == 0)
                        Monitor.Wait(_queue);
                    action = _queue.Dequeue();
                }

                try
                {
                    action();
                }
                catch (Exception e)
                {
                    HeadlessPlatform.OnUnhandledException(e);
                }

                lock (_queue)
                {
                    if (--_pending == 0)
                        Monitor.PulseAll(_queue);
                }
            }
        }
    }
}
