/*
 * Abstract base for game menu view models: it exposes the close-button image from Sources and
 * passes both injected services unchanged to BaseViewModel.
 */
using ZalvoTec.Services.Interfaces;
using Prism.Navigation;

namespace ZalvoTec.ViewModels.Base
{
    public abstract class BaseGameMenuViewModel : BaseViewModel
    {
        public string CloseButtonImage { get; } = Sources.Close;

        protected BaseGameMenuViewModel(
            INavigationService navigationService,
            IGameEventsTrackingService eventsTrackingService)
            : base(navigationService, eventsTrackingService) { }
    }
}
