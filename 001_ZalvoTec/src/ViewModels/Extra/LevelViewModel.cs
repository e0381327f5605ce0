/*
 * Represents one level tile in a level list: it formats the level number, shows a best time or a
 * placeholder, and swaps the button images between locked and unlocked sets. Opened and Result are
 * set from outside, and each change to either runs OnPropertyChanged, which recomputes Time and
 * Background. Selecting the tile does nothing while it is locked. Otherwise it navigates to the
 * game page with the level number as a parameter, then records navigation and level-load events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

using ZalvoTec.Helpers;
using ZalvoTec.Services.Interfaces;
using ZalvoTec.UI;
using Prism.Mvvm;
using Prism.Navigation;

namespace ZalvoTec.ViewModels.Extra
{
    public class LevelViewModel : BindableBase
    {
        public string Number { get; }

        private string time;
        public string Time
        {
            get => this.time;
            private set => SetProperty(ref this.time, value);
        }

        private Dictionary<SvgButton.States, string> background;
        public Dictionary<SvgButton.States, string> Background
        {
            get => this.background;
            private set => SetProperty(ref this.background, value);
        }

        public ICommand SelectLevelCommand { get; }

        private TimeSpan result;
        public TimeSpan Result
        {
            get => this.result;
            set => SetProperty(ref this.result, value);
        }

        private bool opened;
        public bool Opened
        {
            get => this.opened;
            set => SetProperty(ref this.opened, value);
        }

        public LevelViewModel(INavigationService navigationService,
            IGameEventsTrackingService eventsTrackingService,
            int levelNumber)
        {
            Number = string.Format("{0}", levelNumber);
            // Opened is still false at this point, so the constructor always starts with the
            // locked image set; the unlocked set appears only after Opened is set to true.
            this.Background = !this.Opened ? 
                new Dictionary<SvgButton.States, string>
                    {
                        { SvgButton.States.Default, Sources.LockedLevel },
                        { SvgButton.States.Pressed, Sources.LockedLevelPressed }
                    }
                :  new Dictionary<SvgButton.States, string>
                    {
                        { SvgButton.States.Default, Sources.Level },
                        { SvgButton.States.Pressed, Sources.LevelPressed }
                    };

            this.SelectLevelCommand = new AsyncDelegateCommand( async () =>
            {
                if (!this.Opened)
                {
                    return;
                }

                // Navigation is awaited first, so both tracking calls run only after NavigateAsync
                // has completed.
                await navigationService.NavigateAsync(nameof(Pages.GamePage), 
                           new NavigationParameters { { GameViewModel.LevelNavigationParameterKey, levelNumber } });
                await eventsTrackingService.TrackNavigationAsync("level_list_button", "game_page", "");
                await eventsTrackingService.TrackLevelLoadAsync("level_list_button", levelNumber);
            });
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            // Only Result and Opened trigger the refresh; the Time and Background changes made
            // below re-enter this method but fail this check, so no loop occurs.
            if (args.PropertyName == nameof(Result) || args.PropertyName == nameof(Opened))
            {
                // A zero Result counts as no time, so open levels show "--" and locked ones show
                // nothing; otherwise a Result of 83 seconds formats as "01:23".
                this.Time = (this.Result == default ?
                    (this.Opened ? "--" : string.Empty) :
                    string.Format("{0:mm\\:ss}", this.Result));

                this.Background = !this.Opened ?
                    new Dictionary<SvgButton.States, string> { 
                        { SvgButton.States.Default, Sources.LockedLevel },
                        { SvgButton.States.Pressed, Sources.LockedLevelPressed }
                    }
                    : new Dictionary<SvgButton.States, string> {
                        { SvgButton.States.Default, Sources.Level },
                        { SvgButton.States.Pressed, Sources.LevelPressed }
                    };
            }
        }
    }
}
