/*
 * Drives the start menu: it shows the level to play next, plays the main theme on arrival, and
 * asks for a config update check using the current config version. Four commands each navigate to
 * a page and then record that navigation. The level shown and the level passed to the game page
 * are worked out the same way, as one past the last completed level and capped at the number of
 * configured levels.
 */
using ZalvoTec.Services;
using ZalvoTec.Services.Abstractions.Interfaces;
using ZalvoTec.Services.Interfaces;
using ZalvoTec.Skia.Enums;
using ZalvoTec.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalvoTec.Helpers;

namespace ZalvoTec.ViewModels
{
    public class MainPageViewModel : BaseViewModel, ISoundEffectOwner<SoundEffect>
    {
        private string level;
        private readonly IGameProgressService _gameProgressService;
        private readonly IGameConfiguratorService _gameConfiguratorService;
        private readonly IConfigUpdateService _configUpdateService;

        /// <summary>
        /// Holds the next-level number as text for binding; the setter skips the change
        /// notifications when the new text is equal under ordinal comparison.
        /// </summary>
        public string Level
        {
            get => level;
            private set
            {
                if (string.Equals(level, value, StringComparison.Ordinal))
                {
                    return;
                }

                level = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Level));
            }
        }

        public ICommand StartCommand { get; }

        public ICommand HelpCommand { get; }

        public ICommand SettingsCommand { get; }

        public ICommand LevelsCommand { get; }

        public MainPageViewModel(INavigationService navigationService,
            IGameEventsTrackingService eventsTrackingService,
            IGameProgressService gameProgressService,
            IGameConfiguratorService gameConfiguratorService,
            IConfigUpdateService configUpdateService) 
            : base(navigationService, eventsTrackingService)
        {
            _gameProgressService = gameProgressService;
            _gameConfiguratorService = gameConfiguratorService;
            _configUpdateService = configUpdateService;

            StartCommand = new AsyncDelegateCommand(OnStartCommand);
            HelpCommand = new AsyncDelegateCommand(OnRulesCommand);
            SettingsCommand = new AsyncDelegateCommand(OnSettingsCommand);
            LevelsCommand = new AsyncDelegateCommand(OnLevelMapCommand);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters) { }

        /// <summary>
        /// The next level is capped by the level count: with LastComplete 4 and 10 levels it shows
        /// 5, and with LastComplete 10 it stays at 10. The config update check starts only after
        /// the level text and the music are set.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            Level = $"{Math.Min(_gameProgressService.LastComplete + 1, _gameConfiguratorService.Config.Levels.Count)}".ToUpper();

            PerformSoundEffect(SoundEffect.Main);
            await _configUpdateService.TryUpdateConfigAsync(_gameConfiguratorService.Config.Version);
        }

        private async Task OnStartCommand()
        {
            // The game page gets the same capped level number as the label, under the key that
            // GameViewModel defines, and the play-button event is tracked only after navigation
            // finishes.
            await NavigationService.NavigateAsync(
                "GamePage",
                new NavigationParameters
                {
                    { GameViewModel.LevelNavigationParameterKey, Math.Min(_gameProgressService.LastComplete + 1, _gameConfiguratorService.Config.Levels.Count)}
                });

            await EventsTrackingService.TrackNavigationAsync("main_page_play_button", "game_page");
        }

        /// <summary>
        /// Each menu command below navigates first and then tracks a named source-button and
        /// destination-page event.
        /// </summary>
        private async Task OnRulesCommand()
        {
            await NavigationService.NavigateAsync("RulesPage");

            await EventsTrackingService.TrackNavigationAsync("main_page_rules_button", "rules_page");
        }

        private async Task OnSettingsCommand()
        {
            await NavigationService.NavigateAsync("SettingsPage");

            await EventsTrackingService.TrackNavigationAsync("main_page_settings_button", "settings_page");
        }

        private async Task OnLevelMapCommand()
        {
            await NavigationService.NavigateAsync("LevelListPage");

            await EventsTrackingService.TrackNavigationAsync("main_page_levels_button", "levels_page");
        }

        /// <summary>
        /// The effect argument is not read: every call plays the main theme stream, passing true as
        /// the second argument to Play.
        /// </summary>
        public void PerformSoundEffect(SoundEffect effect)
        {
            SoundService.Instance.Play(ResourceHelper.GetMemoryStream(Sources.MainTheme), true);
        }
    }
}
