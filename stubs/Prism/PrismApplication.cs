// Stand-in for Prism's Xamarin.Forms application on the Unity container (Prism.Unity.Forms),
// which no registry here serves: written from the app's calls, handing on to Unity.
using System;
using System.Collections.Generic;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>Registers the services of the platform that starts the app.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

namespace Prism.AppModel
{
    /// <summary>Told by PrismApplication when the app goes to sleep or resumes.</summary>
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}

namespace Prism.Unity
{
    /// <summary>
    /// Makes the container, lets the platform and the app register into it, then calls
    /// OnInitialized; pages that are navigated to come from the container.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        private const string NavigationServiceName = "PageNavigationService";
        private readonly UnityContainerExtension _container = new UnityContainerExtension();

        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            ViewModelLocator.ViewModelFactory = CreateViewModel;
            ModalPopped += (sender, e) => PageUtilities.OnPopped(e.Modal);

            RegisterRequiredTypes(_container);
            initializer?.RegisterTypes(_container);
            RegisterTypes(_container);

            NavigationService = CreateNavigationService(null);
            OnInitialized();
        }

        public IContainerProvider Container => _container;

        /// <summary>Navigates at the application's root: it sets MainPage.</summary>
        protected INavigationService NavigationService { get; }

        /// <summary>Registers the container itself and the default navigation service.</summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            _container.Instance.RegisterInstance<IContainerProvider>(_container);
            containerRegistry.Register<INavigationService, PageNavigationService>(NavigationServiceName);
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected override void OnSleep() => PageUtilities.OnLifecycle(PageUtilities.TopPage, a => a.OnSleep());

        protected override void OnResume() => PageUtilities.OnLifecycle(PageUtilities.TopPage, a => a.OnResume());

        private INavigationService CreateNavigationService(Page page)
        {
            var service = _container.Instance.Resolve<INavigationService>(NavigationServiceName);
            if (service is PageNavigationService pageService)
                pageService.Page = page;
            return service;
        }

        /// <summary>The view model registered for the view, with a navigation service bound to it.</summary>
        private object CreateViewModel(BindableObject view)
        {
            if (!_container.ViewModels.TryGetValue(view.GetType(), out var viewModelType))
                return null;
            var navigationService = CreateNavigationService(view as Page);
            return _container.Instance.Resolve(viewModelType, new DependencyOverride(typeof(INavigationService), navigationService));
        }
    }

    internal sealed class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        public IUnityContainer Instance { get; } = new UnityContainer();

        /// <summary>View type to view model type, from RegisterForNavigation.</summary>
        public Dictionary<Type, Type> ViewModels { get; } = new Dictionary<Type, Type>();

        public void Register<TFrom, TTo>(string name) where TTo : TFrom => Instance.RegisterType<TFrom, TTo>(name);

        public void RegisterSingleton(Type from, Type to) => Instance.RegisterType(from, to, new ContainerControlledLifetimeManager());

        public void RegisterForNavigation<TView, TViewModel>() where TView : Page
        {
            Instance.RegisterType<object, TView>(typeof(TView).Name);
            ViewModels[typeof(TView)] = typeof(TViewModel);
        }

        public object Resolve(Type type) => Instance.Resolve(type);

        public T Resolve<T>() => Instance.Resolve<T>();

        public object Resolve(Type type, string name) => Instance.Resolve(type, name);
    }
}
