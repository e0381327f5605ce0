/*
 * Gives derived view models the navigation and tracking services and a back command. Prism's
 * navigation, destruction and app lifecycle hooks are implemented as empty virtuals, so a subclass
 * overrides only the hooks it uses.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using ZalvoTec.Helpers;
using ZalvoTec.Services.Interfaces;
using Prism.AppModel;
using Prism.Mvvm;
using Prism.Navigation;

namespace ZalvoTec.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: navigation, tracking, the back command and the page lifecycle.
    /// </summary>
    public abstract class BaseViewModel : BindableBase, INavigationAware, IDestructible, IApplicationLifecycleAware
    {
        protected INavigationService NavigationService { get; }

        protected IGameEventsTrackingService EventsTrackingService { get; }

        public ICommand BackCommand { get; }

        /// <summary>
        /// Embedded resource path of the background the pages show.
        /// </summary>
        public string BackgroundImage { get; } = Sources.MainBackground;

        protected BaseViewModel(INavigationService navigationService, IGameEventsTrackingService eventsTrackingService)
        {
            NavigationService = navigationService;
            EventsTrackingService = eventsTrackingService;
            // The command wraps the virtual OnBackCommand, so an override changes what back does
            // without replacing the command.
            BackCommand = new AsyncDelegateCommand(OnBackCommand);
        }

        /// <summary>
        /// By default it just pops the current page off the navigation stack.
        /// </summary>
        protected virtual Task OnBackCommand() => NavigationService.GoBackAsync();

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {
        }

        public virtual void OnSleep()
        {
        }

        public virtual void OnResume()
        {
        }
    }
}
