/*
 * Pages through three rule pictures with next and previous commands, updating button visibility,
 * hint text and a page counter for each page. CurrentRule is a zero-based index, while SwitchPage
 * takes the one-based page number, so each command passes CurrentRule + 1. A flag held as an int
 * closes page switching while a move is running and reopens it after half a second, so rapid taps
 * cannot skip several pages at once.
 */
using ZalvoTec.Helpers;
using ZalvoTec.Resources;
using ZalvoTec.Services.Interfaces;
using ZalvoTec.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ZalvoTec.ViewModels
{
    public class RulesViewModel : BaseGameMenuViewModel
    {
        private int _currentRule;
        private bool _isPreviousPageButtonVisible;
        private bool _isNextPageButtonVisible = true;
        private string _hintText;
        private string _bottomText;
        /// <summary>
        /// 1 means page switching is allowed and 0 means a switch is in progress; it starts at 1 so
        /// the first tap works.
        /// </summary>
        private volatile int _canSwitchLock = 1;

        public ObservableCollection<ImageSource> Rules { get; }

        /// <summary>
        /// Setting this directly does not call SwitchPage, so the hint and button state change only
        /// through the two commands.
        /// </summary>
        public int CurrentRule
        {
            get => _currentRule;
            set
            {
                if (_currentRule == value)
                {
                    return;
                }

                _currentRule = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CurrentRule));
            }
        }

        public bool IsNextPageButtonVisible
        {
            get => _isNextPageButtonVisible;
            private set
            {
                if (_isNextPageButtonVisible == value)
                {
                    return;
                }

                _isNextPageButtonVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsNextPageButtonVisible));
            }
        }

        public bool IsPreviousPageButtonVisible
        {
            get => _isPreviousPageButtonVisible;
            private set
            {
                if (_isPreviousPageButtonVisible == value)
                {
                    return;
                }

                _isPreviousPageButtonVisible = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsPreviousPageButtonVisible));
            }
        }

        public string HintText
        {
            get => _hintText;
            private set
            {
                if (string.Equals(_hintText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _hintText = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(HintText));
            }
        }

        public string BottomText
        {
            get => _bottomText;
            private set
            {
                if (string.Equals(_bottomText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _bottomText = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(BottomText));
            }
        }

        /// <summary>
        /// The setter swaps the flag atomically, but the commands read it and then write it in two
        /// separate steps.
        /// </summary>
        public bool CanSwitchPage
        {
            get => _canSwitchLock > 0;
            set
            {
                if (CanSwitchPage != value)
                {
                    Interlocked.Exchange(ref _canSwitchLock, value ? 1 : 0);
                    OnPropertyChanged(nameof(CanSwitchPage));
                }

                OnPropertyChanged();
            }
        }

        public DelegateCommand PrevCommand { get; }

        public DelegateCommand NextCommand { get; }

        public RulesViewModel(INavigationService navigationService, IGameEventsTrackingService eventsTrackingService) : base(navigationService, eventsTrackingService)
        {
            // The number of items here sets the "n\total" counter and the upper bound for
            // CurrentRule; SwitchPage handles only pages 1 to 3.
            Rules = new ObservableCollection<ImageSource>
            {
                SvgImageSource.FromPath(Sources.RulesHamster),
                SvgImageSource.FromPath(Sources.RulesEnemies),
                ImageSource.FromStream(() => ResourceHelper.GetMemoryStream(Sources.RulesPictures))
            };

            PrevCommand = new DelegateCommand(OnPreviousCommand);
            NextCommand = new DelegateCommand(OnNextCommand);

            // Puts the page-1 hint, counter and hidden Previous button in place before the view
            // first binds.
            SwitchPage(1);
        }

        /// <summary>
        /// Each case sets only the button it needs: page 1 leaves Next as it was, relying on its
        /// true start value and on page 2 having set it, and page 3 leaves Previous, which page 2
        /// has already shown. The counter reads, for example, "2\3" under the bottom text.
        /// </summary>
        private void SwitchPage(int ruleNumber)
        {
            switch (ruleNumber)
            {
                case 1:
                    IsPreviousPageButtonVisible = false;
                    HintText = Localization.FirstPageHint;
                    BottomText = $"{Localization.FirstPageBottomText}{Environment.NewLine}{ruleNumber}\\{Rules.Count}";
                    break;
                case 2:
                    IsPreviousPageButtonVisible = true;
                    IsNextPageButtonVisible = true;
                    HintText = Localization.SecondPageHint;
                    BottomText = $"{Localization.SecondPageBottomText}{Environment.NewLine}{ruleNumber}\\{Rules.Count}";
                    break;
                case 3:
                    IsNextPageButtonVisible = false;
                    HintText = Localization.ThirdPageHint;
                    BottomText = $"{Localization.ThirdPageBottomText}{Environment.NewLine}{ruleNumber}\\{Rules.Count}";
                    break;
            }
        }

        /// <summary>
        /// The index is capped at the last rule: from index 0 it moves to 1 and shows page 2, and
        /// at index 2 it stays at 2 and shows page 3 again.
        /// </summary>
        private async void OnNextCommand()
        {
            if (CanSwitchPage)
            {
                CanSwitchPage = false;
                CurrentRule = Math.Min(Rules.Count - 1, CurrentRule + 1);
                SwitchPage(CurrentRule + 1);
                // Page switching stays closed for 500 ms so a tap during the change is ignored.
                await Task.Delay(500);
                CanSwitchPage = true;

                // Tracking is not awaited, and it reports one-based pages: moving from index 0 to
                // 1 logs rule_page_1 to rule_page_2.
                EventsTrackingService.TrackNavigationAsync($"rule_page_{CurrentRule}", $"rule_page_{CurrentRule + 1}");
            }
        }

        private async void OnPreviousCommand()
        {
            if (CanSwitchPage)
            {
                CanSwitchPage = false;
                // The index floors at 0, so at the first rule it stays on page 1; moving from
                // index 2 to 1 later logs rule_page_3 to rule_page_2.
                CurrentRule = Math.Max(0, CurrentRule - 1);
                SwitchPage(CurrentRule + 1);
                await Task.Delay(500);
                CanSwitchPage = true;

                EventsTrackingService.TrackNavigationAsync($"rule_page_{CurrentRule + 2}", $"rule_page_{CurrentRule + 1}");
            }
        }
    }
}
