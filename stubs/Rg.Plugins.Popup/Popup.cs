// Stand-in for Rg.Plugins.Popup, which no registry here serves: popup pages kept on a stack
// above the app's pages. Drawing them is the platform's part; this keeps the stack and events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Events
{
    public class PopupNavigationEventArgs : EventArgs
    {
        public PopupNavigationEventArgs(PopupPage page, bool isAnimated)
        {
            Page = page;
            IsAnimated = isAnimated;
        }

        public PopupPage Page { get; }

        public bool IsAnimated { get; }
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        event EventHandler<PopupNavigationEventArgs> Pushing;
        event EventHandler<PopupNavigationEventArgs> Pushed;
        event EventHandler<PopupNavigationEventArgs> Popping;
        event EventHandler<PopupNavigationEventArgs> Popped;

        /// <summary>The popups shown, the top one last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>Pops the top popup; fails with InvalidOperationException when there is none.</summary>
        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    /// <summary>
    /// Changes the stack on the main thread only (a call from another thread is posted there and
    /// its task completes when it has run); the stack is replaced whole, so it reads safely from
    /// any thread.
    /// </summary>
    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        private PopupPage[] _stack = Array.Empty<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushing;
        public event EventHandler<PopupNavigationEventArgs> Pushed;
        public event EventHandler<PopupNavigationEventArgs> Popping;
        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public Task PushAsync(PopupPage page, bool animate = true) => OnMainThread(() =>
        {
            var args = new PopupNavigationEventArgs(page, animate);
            Pushing?.Invoke(this, args);
            page.Parent = Application.Current;
            _stack = _stack.Append(page).ToArray();
            Pushed?.Invoke(this, args);
        });

        public Task PopAsync(bool animate = true) => OnMainThread(() => Pop(animate));

        public Task PopAllAsync(bool animate = true) => OnMainThread(() =>
        {
            while (_stack.Length > 0)
                Pop(animate);
        });

        private void Pop(bool animate)
        {
            if (_stack.Length == 0)
                throw new InvalidOperationException("There is no popup to pop.");
            var page = _stack[_stack.Length - 1];
            var args = new PopupNavigationEventArgs(page, animate);
            Popping?.Invoke(this, args);
            _stack = _stack.Take(_stack.Length - 1).ToArray();
            page.Parent = null;
            Popped?.Invoke(this, args);
        }

        private static Task OnMainThread(Action action)
        {
            if (!Device.IsInvokeRequired)
            {
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }

            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }
}
