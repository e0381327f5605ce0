// Stand-in for Prism's page navigation (Prism.Navigation): the pages here are not in a
// NavigationPage, so from a page it pushes modally, and a page that is popped is destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationService
    {
        Task NavigateAsync(string name);

        Task NavigateAsync(string name, INavigationParameters parameters);

        Task GoBackAsync();
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        /// <summary>The value under the key, or null.</summary>
        object this[string key] { get; }
    }

    public class NavigationParameters : INavigationParameters
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value) => _values.Add(key, value);

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public object this[string key] => _values.TryGetValue(key, out var value) ? value : null;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Navigation bound to a page, or to the application's root when Page is null: from the root
    /// it sets MainPage, from a page it pushes the new page modally; GoBackAsync pops the top
    /// modal page.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private readonly IContainerProvider _containerProvider;

        public PageNavigationService(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
        }

        /// <summary>The page this service navigates from; null at the root.</summary>
        protected internal Page Page { get; set; }

        public virtual Task NavigateAsync(string name) => NavigateAsync(name, null);

        /// <summary>
        /// Makes the page registered under the name; then the page left gets OnNavigatedFrom and
        /// the new one OnNavigatedTo. A root page that is replaced is destroyed.
        /// </summary>
        public virtual async Task NavigateAsync(string name, INavigationParameters parameters)
        {
            parameters = parameters ?? new NavigationParameters();
            var page = (Page)_containerProvider.Resolve(typeof(object), name);
            if (page.BindingContext == null)
                ViewModelLocator.SetAutowireViewModel(page, true);

            var app = Application.Current;
            Page left;
            if (Page == null)
            {
                left = app.MainPage;
                app.MainPage = page;
            }
            else
            {
                left = Page;
                await app.MainPage.Navigation.PushModalAsync(page);
            }

            PageUtilities.OnNavigatedFrom(left, parameters);
            PageUtilities.OnNavigatedTo(page, parameters);
            if (Page == null && left != null)
                PageUtilities.Destroy(left);
        }

        /// <summary>
        /// Pops the top modal page, if any; PrismApplication's ModalPopped handler does the
        /// navigation calls and destroys it, as for any other modal pop.
        /// </summary>
        public virtual async Task GoBackAsync()
        {
            var navigation = Application.Current.MainPage.Navigation;
            if (navigation.ModalStack.Count > 0)
                await navigation.PopModalAsync();
        }
    }

    /// <summary>Calls on a page and then on its view model, where they implement the interface.</summary>
    internal static class PageUtilities
    {
        /// <summary>The top of the modal stack, else MainPage.</summary>
        public static Page TopPage
        {
            get
            {
                var main = Application.Current?.MainPage;
                return main?.Navigation.ModalStack.LastOrDefault() ?? main;
            }
        }

        public static void OnNavigatedFrom(Page page, INavigationParameters parameters) =>
            Invoke<INavigationAware>(page, a => a.OnNavigatedFrom(parameters));

        public static void OnNavigatedTo(Page page, INavigationParameters parameters) =>
            Invoke<INavigationAware>(page, a => a.OnNavigatedTo(parameters));

        public static void OnLifecycle(Page page, Action<IApplicationLifecycleAware> action) =>
            Invoke(page, action);

        /// <summary>
        /// Destroys the page, then its BindingContext if the page's own Destroy left it set.
        /// </summary>
        public static void Destroy(Page page) => Invoke<IDestructible>(page, d => d.Destroy());

        /// <summary>A modal page was popped: it is left for the page now on top, and destroyed.</summary>
        public static void OnPopped(Page page)
        {
            var parameters = new NavigationParameters();
            OnNavigatedFrom(page, parameters);
            OnNavigatedTo(TopPage, parameters);
            Destroy(page);
        }

        private static void Invoke<T>(Page page, Action<T> action)
        {
            if (page == null)
                return;
            if (page is T view)
                action(view);
            if (page.BindingContext is T viewModel)
                action(viewModel);
        }
    }
}
