/*
 * Boots the Prism app: the constructor tunes the thread pool, enables the experimental
 * CarouselView flag and starts App Center crash reporting. Prism then runs the registration
 * overrides before OnInitialized navigates to the first page. Registration swaps in a custom
 * navigation service, maps each page to its view model and keeps shared services as container
 * singletons. Sleep and resume pause and restart the shared sound service.
 */
using Prism;
using Prism.Ioc;
using ZalvoTec.ViewModels;
using System.Threading;
using Xamarin.Forms;
using ZalvoTec.Pages;
using Prism.Unity;
using ZalvoTec.Services;
using ZalvoTec.Services.Interfaces;
using ZalvoTec.Services.Abstractions.Interfaces;
using Prism.Navigation;
using Xamarin.Essentials;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using System;

namespace ZalvoTec
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Display density is read once, when the type initializes.
        /// </summary>
        public static float Scale { get; set; } = (float)DeviceDisplay.MainDisplayInfo.Density;

        public App(IPlatformInitializer initializer = null) : base(initializer)
        {
            // Up to six worker and six I/O threads start on demand without the pool's gradual
            // thread-injection delay.
            ThreadPool.SetMinThreads(6, 6);
            // Xamarin.Forms requires this flag before any CarouselView is created, so it is set
            // before InitializeComponent.
            Device.SetFlags(new[] { "CarouselView_Experimental" });

            AppCenter.Start("android={ANDROID_APP_SECRET};" +
                  "ios={IOS_APP_SECRET};",
                  typeof(Crashes));
        }

        protected override async void OnInitialized()
        {
            InitializeComponent();

            // Resolves because RegisterTypes registers MainPage under its type name.
            await NavigationService.NavigateAsync("MainPage");
        }

        protected override void OnSleep()
        {
            SoundService.Instance.Pause();

            base.OnSleep();
        }

        protected override void OnResume()
        {
            SoundService.Instance.Resume();

            base.OnResume();
        }

        protected override void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            base.RegisterRequiredTypes(containerRegistry);

            // Registered after the base call under Prism's own key, so it replaces the default
            // navigation service.
            containerRegistry.Register<INavigationService, ExtendedPageNavigationService>("PageNavigationService");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>();
            containerRegistry.RegisterForNavigation<SettingsPage, SettingsViewModel>();
            containerRegistry.RegisterForNavigation<RulesPage, RulesViewModel>();
            containerRegistry.RegisterForNavigation<LevelListPage, LevelListViewModel>();
            containerRegistry.RegisterForNavigation<GamePage, GameViewModel>();
            // Both result popups share one view model type.
            containerRegistry.RegisterForNavigation<LevelFailedPage, PopUpViewModel>();
            containerRegistry.RegisterForNavigation<LevelCompletePage, PopUpViewModel>();
            containerRegistry.RegisterForNavigation<PausePage, PauseViewModel>();

            containerRegistry.RegisterSingleton(typeof(IAdService), typeof(AdService));
            containerRegistry.RegisterSingleton(typeof(IGameConfiguratorService), typeof(GameConfiguratorService));
            containerRegistry.RegisterSingleton(typeof(IGameProgressService), typeof(GameProgressService));
            containerRegistry.RegisterSingleton(typeof(IConfigUpdateService), typeof(ConfigUpdateService));
            containerRegistry.RegisterSingleton(typeof(IGameEventsTrackingService), typeof(GameEventsTrackingService));
        }
    }
}
