/*
 * Turns Rg.Plugins.Popup navigation into tasks that finish on the matching Popped or Pushed event
 * rather than when the navigation call returns. Each method subscribes to the event on
 * PopupNavigation.Instance before starting the navigation and unsubscribes inside its handler.
 * FailOnFault unsubscribes and faults the task if the call fails.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace ZalvoTec.Helpers
{
    public static class PopPushExtension
    {
        /// <summary>
        /// Completes only when this exact page is popped, so awaiting it waits for the popup to
        /// close. Pops of other pages are ignored.
        /// </summary>
        public static Task PushForResultAsync(this IPopupNavigation navigation, PopupPage page)
        {
            var tcs = new TaskCompletionSource<bool>();

            void OnPopped(object sender, PopupNavigationEventArgs args)
            {
                if (args.Page == page)
                {
                    PopupNavigation.Instance.Popped -= OnPopped;
                    tcs.SetResult(true);
                }
            }

            // Subscribed before PushAsync, so an event raised before the call returns is not
            // missed.
            PopupNavigation.Instance.Popped += OnPopped;

            PopupNavigation.Instance.PushAsync(page).FailOnFault(tcs, () => PopupNavigation.Instance.Popped -= OnPopped);
            return tcs.Task;
        }

        /// <summary>
        /// Holds the most recent AsyncPush task so other code can await the latest push. It is
        /// replaced atomically on each call.
        /// </summary>
        public static Task NavigationTask = Task.CompletedTask;

        public static Task AsyncPush(this IPopupNavigation navigation, PopupPage page)
        {
            var tcs = new TaskCompletionSource<bool>();

            void OnPushed(object s, PopupNavigationEventArgs args)
            {
                if (args.Page == page)
                {
                    PopupNavigation.Instance.Pushed -= OnPushed;
                    tcs.SetResult(true);
                }
            }

            PopupNavigation.Instance.Pushed += OnPushed;

            PopupNavigation.Instance.PushAsync(page).FailOnFault(tcs, () => PopupNavigation.Instance.Pushed -= OnPushed);
            Interlocked.Exchange(ref NavigationTask, tcs.Task);
            return tcs.Task;
        }

        public static Task AsyncPop(this IPopupNavigation navigation)
        {
            var tcs = new TaskCompletionSource<bool>();

            // There is no page check here: the next Popped event for any page completes the task.
            void OnPopped(object sender, PopupNavigationEventArgs args)
            {
                PopupNavigation.Instance.Popped -= OnPopped;
                tcs.SetResult(true);
            }

            PopupNavigation.Instance.Popped += OnPopped;

            PopupNavigation.Instance.PopAsync().FailOnFault(tcs, () => PopupNavigation.Instance.Popped -= OnPopped);
            return tcs.Task;
        }

        /// <summary>
        /// A failed push or pop raises no event for the page, so the handler is unsubscribed and
        /// the returned task fails with the same exception.
        /// </summary>
        private static void FailOnFault(this Task navigation, TaskCompletionSource<bool> tcs, Action unsubscribe) =>
            navigation.ContinueWith(t =>
            {
                unsubscribe();
                tcs.TrySetException(t.Exception.InnerExceptions);
            }, TaskContinuationOptions.OnlyOnFaulted);
    }
}
