/*
 * Backs the settings page: it toggles sound, shows the installed app version, opens the privacy
 * and terms pages in an external launcher, and starts an ad-removal subscription purchase. The
 * sound label and the stored mute flag are changed together, so the page and the persisted setting
 * stay matched. The purchase command does nothing when a subscription already exists, and
 * otherwise it leaves the page after the purchase call returns.
 */
using ZalvoTec.Helpers;
using ZalvoTec.Models;
using ZalvoTec.Resources;
using ZalvoTec.Services;
using ZalvoTec.Services.Interfaces;
using ZalvoTec.ViewModels.Base;
using Plugin.InAppBilling;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalvoTec.ViewModels
{
    public class SettingsViewModel : BaseGameMenuViewModel
    {
        /// <summary>
        /// The label comes from the saved mute flag when the view model is built, so it matches
        /// whatever was stored before.
        /// </summary>
        private string _soundState = Settings.IsMute ? Localization.OffSound : Localization.OnSound;
        private string _applicationVersion;

        public string SoundState
        {
            get => _soundState;
            private set
            {
                if (string.Equals(_soundState, value, StringComparison.Ordinal))
                {
                    return;
                }

                _soundState = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SoundState));
            }
        }

        public string ApplicationVersion
        {
            get => _applicationVersion;
            private set
            {
                if (string.Equals(_applicationVersion, value, StringComparison.Ordinal))
                {
                    return;
                }

                _applicationVersion = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ApplicationVersion));
            }
        }

        public ICommand SwitchSoundCommand { get; }

        public ICommand PrivacyPolicyCommand { get; }

        public ICommand TermsOfServiceCommand { get; }

        public ICommand RemoveAdsCommand { get; }


        public SettingsViewModel(INavigationService navigationService, IGameEventsTrackingService eventsTrackingService) : base(navigationService, eventsTrackingService)
        {
            ApplicationVersion = GetApplicationVersion();

            SwitchSoundCommand = new DelegateCommand(OnSwitchSoundCommand);
            RemoveAdsCommand = new AsyncDelegateCommand(OnRemoveAdsCommand);

            // OpenAsync is started without being awaited, so the command returns at once.
            PrivacyPolicyCommand = new DelegateCommand(() =>
            {
                Launcher.OpenAsync(
                    "https://docs.example/privacy-policy");
            });
            TermsOfServiceCommand = new DelegateCommand(() =>
            {
                Launcher.OpenAsync(
                    "https://docs.example/terms-of-service");
            });
        }

        /// <summary>
        /// The label, the playing sound and the saved flag are all flipped in one branch, so a
        /// later page load reads the same state from Settings.IsMute.
        /// </summary>
        private void OnSwitchSoundCommand()
        {
            if (Settings.IsMute)
            {
                SoundState = Localization.OnSound;
                SoundService.Instance.UnMute();
                Settings.IsMute = false;
            }
            else
            {
                SoundState = Localization.OffSound;
                SoundService.Instance.Mute();
                Settings.IsMute = true;
            }
        }

        /// <summary>
        /// When BillingHelper reports an existing subscription, it returns without navigating;
        /// otherwise it requests the subscription product and, once that call completes, goes back
        /// through the base class's back command.
        /// </summary>
        private async Task OnRemoveAdsCommand()
        {
            if (BillingHelper.IsSubscriptionExist)
            {
                return;
            }
            var subs = new BlockAdsProduct { ProductId = "remove_ads_subscription" };
            await BillingHelper.PurchaseItem(subs.ProductId, ItemType.Subscription);

            await OnBackCommand();
        }

        /// <summary>
        /// Reads the installed version string from Xamarin.Essentials version tracking.
        /// </summary>
        private string GetApplicationVersion()
        {
            return VersionTracking.CurrentVersion;
        }
    }
}
