/*
 * View model for the pop-up page; it adds nothing beyond the navigation and event-tracking
 * services given to its base.
 */
using ZalvoTec.Services.Interfaces;
using ZalvoTec.ViewModels.Base;
using Prism.Navigation;

namespace ZalvoTec.ViewModels
{
    public class PopUpViewModel : BaseViewModel
    {
        public PopUpViewModel(INavigationService navigationService, IGameEventsTrackingService eventsTrackingService)
            : base(navigationService, eventsTrackingService) { }
    }
}
