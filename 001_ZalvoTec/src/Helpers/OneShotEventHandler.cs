/*
 * Builds event handlers that run the given action once and unsubscribe themselves first, finding
 * the event by name on the sender's runtime type.
 */
using System;
using System.Reflection;

namespace ZalvoTec.Helpers
{
    public static class OneShotEventHandler
    {
        public static EventHandler<TArgs> Create<TArgs>(string eventName, Action<Object, TArgs> invoker)
        {
            void Handler(object sender, TArgs args)
            {
                // The handler is removed before invoker runs, so an event raised again inside
                // invoker doesn't run it a second time.
                sender.GetType().GetEvent(eventName).RemoveEventHandler(sender, new EventHandler<TArgs>(Handler));
                invoker?.Invoke(sender, args);
            }

            return Handler;
        }

        public static EventHandler Create(string eventName, Action<Object, EventArgs> invoker)
        {
            void Handler(object sender, EventArgs args)
            {
                sender.GetType().GetEvent(eventName).RemoveEventHandler(sender, new EventHandler(Handler));
                invoker?.Invoke(sender, args);
            }

            return Handler;
        }
    }
}
