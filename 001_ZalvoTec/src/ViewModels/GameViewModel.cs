/*
 * Drives one game screen: it builds an SkGame from the configurator's enemies and embedded
 * textures, sizes the field once the view reports its size, loads the level chosen through
 * navigation, and turns the engine's status changes into sounds, ads, analytics and result popups.
 * ConfigureGameAsync must finish before OnNavigatedTo can load a level, and the two meet through a
 * TaskCompletionSource. The bound commands pause, resume, restart or move the hamster, and their
 * can-execute checks read the game status, AdShowingTask and the pending navigation task. Destroy
 * unhooks the engine events and sets a flag that stops a status handler still in progress from
 * pushing popups afterward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using nkast.Aether.Physics2D.Dynamics;
using Acr.Settings;
using ZalvoTec.Core;
using ZalvoTec.Core.Abstractions;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.EventArgs;
using ZalvoTec.Core.Models;
using ZalvoTec.Core.Skia;
using ZalvoTec.Core.Skia.Models;
using ZalvoTec.Core.Skia.Units;
using ZalvoTec.Core.Utils;
using ZalvoTec.Helpers;
using ZalvoTec.Pages;
using ZalvoTec.Resources;
using ZalvoTec.Services;
using ZalvoTec.Services.Abstractions.Interfaces;
using ZalvoTec.Services.Interfaces;
using ZalvoTec.Skia.Enums;
using ZalvoTec.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;

namespace ZalvoTec.ViewModels
{
    /// <summary>
    /// Acts as the sound effect owner for the game screen; PerformSoundEffect maps each effect to
    /// an embedded sound played through the shared SoundService.
    /// </summary>
    public class GameViewModel : BaseViewModel, ISoundEffectOwner<SoundEffect>
    {
        private SkGameConfig<List<SkLevel<IEnumerable<SkEnemyConfig>>>, IEnumerable<SkEnemyConfig>> _skGameConfig;
        private GameStatus _gameStatus = GameStatus.Undefined;
        private float _gameProgress;
        /// <summary>
        /// Public field rather than property so ShowAdAsync can swap it with Interlocked.Exchange;
        /// it starts completed so that PlayCommand and CanNavigate are not blocked before any ad
        /// has run.
        /// </summary>
        public Task AdShowingTask = Task.CompletedTask;
        /// <summary>
        /// Seeded from the persisted setting so the sound button shows the stored state when the
        /// page opens.
        /// </summary>
        private bool _isMute = Settings.IsMute;
        public const string LevelNavigationParameterKey = "level";

        /// <summary>
        /// Completed by ConfigureGameAsync and awaited by OnNavigatedTo, so a level is never loaded
        /// before the field size and the engine-unit config exist.
        /// </summary>
        private readonly TaskCompletionSource<bool> _configuringTaskCompletionSource;
        private readonly IPopupNavigation _popupNavigationService;
        private readonly IGameProgressService _gameProgressService;
        private readonly IAdService _adService;

        private SkLevel<IEnumerable<SkEnemyConfig>>? _currentLevel;
        private bool _isBusy;
        /// <summary>
        /// Static, so the win count used by RequestReviewAsync is shared by every instance and
        /// survives when the page is created again.
        /// </summary>
        private static byte _winCount = 0;
        /// <summary>
        /// Per-instance count of finished levels, used by ShowAdAsync to space out interstitial
        /// ads.
        /// </summary>
        private byte _advertCounter = 0;
        /// <summary>
        /// Set by Destroy; the async status handler checks it after its awaits so no popup is
        /// pushed over a page that is gone.
        /// </summary>
        private bool _isDestroyed;
        /// <summary>
        /// Re-armed by ResetAsync so the first swipe of each attempt is reported once.
        /// </summary>
        private bool _trackSwipe = true;

        protected override async Task OnBackCommand()
        {
            // Pausing first keeps the engine from running while the page navigates away.
            SkGame.Pause();
            await base.OnBackCommand();
        }

        private async Task OnPlayCommand()
        {
            // The game is paused before the await so no frame runs while the level-start event is
            // being sent; Start then resumes it.
            SkGame.Pause();
            
            if (_currentLevel is not null)
            {
                await EventsTrackingService.TrackLevelStartAsync("tap_on_game_field", _currentLevel.Number);
            }
            SkGame.Start();
        }

        /// <summary>
        /// async void because it is bound straight to a command; any exception is caught and
        /// reported here, since nothing awaits it.
        /// </summary>
        private async void OnSwipeCommand(Direction? direction)
        {
            try
            {
                if (direction is not null)
                {
                    SkGame.Hamster.Move(direction.Value);
                    // Only the first swipe after each load or reset is tracked; the flag is cleared
                    // before the await so later swipes do not track again.
                    if (_trackSwipe)
                    {
                        _trackSwipe = false;
                        await EventsTrackingService.TrackSwipeAsync(_currentLevel!.Number);
                    }
                }
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        private async Task OnHelpCommand()
        {
            // Paused before navigating so the level does not run while the rules page is open.
            SkGame.Pause();
            await NavigationService.NavigateAsync("RulesPage");
            await EventsTrackingService.TrackNavigationAsync("help_button", "rules_page", "");
        }

        private void OnSoundCommand()
        {
            // One chained assignment flips the persisted setting and the bound property together,
            // then the shared sound service is muted or unmuted to match.
            Settings.IsMute = IsMute = !Settings.IsMute;
            
            if (Settings.IsMute)
            {
                SoundService.Instance.Mute();
            }
            else {
                SoundService.Instance.UnMute();
            }
        }

        private async Task OnRestartCommand()
        {
            // _currentLevel must already be set by OnNavigatedTo or NextCommand; ResetAsync and
            // the tracking call both dereference it.
            await ResetAsync();
            await EventsTrackingService.TrackLevelRestartAsync("restart_button", _currentLevel!.Number);
        }

        /// <summary>
        /// Pauses the engine and shows the pause popup; each popup button first pops the popup and
        /// then runs the matching page action, so the popup is gone before the game restarts or the
        /// page leaves.
        /// </summary>
        public async Task OnPauseCommand(bool skipBackPress = true)
        {
            try
            {
                SkGame.Pause();

                await _popupNavigationService.AsyncPush(new PausePage
                {
                    SkipBackPress = skipBackPress,
                    HomeCommand = new AsyncDelegateCommand(async () =>
                    {
                        await _popupNavigationService.PopAsync(true);
                        await OnBackCommand();
                        await EventsTrackingService.TrackNavigationAsync("popup_home_button", "home_page", "pause");
                    }),
                    ContinueCommand = new AsyncDelegateCommand(async () =>
                    {
                        await _popupNavigationService.PopAsync(true);
                        await OnPlayCommand();
                        await EventsTrackingService.TrackLevelStartAsync("popup_continue_button", _currentLevel!.Number);
                    }),
                    RestartCommand = new AsyncDelegateCommand(async () =>
                    {
                        await _popupNavigationService.AsyncPop();
                        await OnRestartCommand();
                        await EventsTrackingService.TrackLevelRestartAsync("popup_restart_button", _currentLevel!.Number);
                        
                        // Raised again after the restart so bindings and command states that read
                        // GameStatus are refreshed even if the engine status value did not change.
                        RaisePropertyChanged(nameof(GameStatus));
                    })
                });
                // Tracking runs after the push completes; any failure in the push or the tracking
                // is reported to crash tracking rather than thrown to the caller.
                await EventsTrackingService.TrackLevelPauseAsync("pause_button", _currentLevel!.Number);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
        }

        public SkGame SkGame { get; }

        /// <summary>
        /// Holds the game config in engine units; set only by ConfigureGameAsync and read for the
        /// level list in OnNavigatedTo and the win popup.
        /// </summary>
        public SkGameConfig<List<SkLevel<IEnumerable<SkEnemyConfig>>>, IEnumerable<SkEnemyConfig>> SkGameConfig
        {
            get => _skGameConfig;
            private set
            {
                if (Equals(SkGameConfig, value) is false)
                {
                    _skGameConfig = value;
                    OnPropertyChanged(nameof(SkGameConfig));
                }

                OnPropertyChanged(nameof(_skGameConfig));
            }
        }

        public IGameConfiguratorService GameConfigurator { get; }

        /// <summary>
        /// Mirrors the engine status; it is written only from SkGameOnStatusChanged, and a change
        /// is raised only when the value actually differs.
        /// </summary>
        public GameStatus GameStatus
        {
            get => _gameStatus;
            private set
            {
                if (_gameStatus != value)
                {
                    _gameStatus = value;
                    OnPropertyChanged(nameof(_gameStatus));
                    OnPropertyChanged(nameof(GameStatus));
                }
            }
        }

        /// <summary>
        /// Fraction of the field cut so far, in the range 0 to 1; FieldOnClipped sets it and
        /// ResetAsync clears it to 0.
        /// </summary>
        public float GameProgress
        {
            get => _gameProgress;
            private set
            {
                if (_gameProgress != value)
                {
                    _gameProgress = value;
                    OnPropertyChanged(nameof(_gameProgress));
                    OnPropertyChanged(nameof(GameProgress));
                }
            }
        }

        public ICommand HelpCommand { get; }
        public ICommand SoundCommand { get; }
        public ICommand RestartCommand { get; }
        public ICommand PauseCommand { get; }
        public ICommand PlayCommand { get; }
        public ICommand SwipeCommand { get; }

        public bool IsMute
        {
            get => _isMute;
            set
            {
                if (_isMute == value) return;
                _isMute = value;
                OnPropertyChanged(nameof(_isMute));
                OnPropertyChanged(nameof(IsMute));
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged(nameof(_isBusy));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public GameViewModel(INavigationService navigationService,
            IGameEventsTrackingService eventsTrackingService,
            IGameConfiguratorService gameConfigurator,
            IGameProgressService gameProgressService,
            IAdService adService)
            : base(navigationService, eventsTrackingService)
        {
            _configuringTaskCompletionSource = new TaskCompletionSource<bool>();
            // Set before the engine is built so that later conversions through
            // CoreUtils.ToEngineUnits use this device's pixel density.
            CoreUtils.Density = (float) DeviceDisplay.MainDisplayInfo.Density;

            var enemies = gameConfigurator.Config.Enemies;
            var fieldBackground = ResourceHelper.ReadEmbeddedContent(Sources.FieldBackground);
            // Animation frames per hamster direction: Stop has a single front frame, and each
            // moving direction has two frames.
            Dictionary<Direction, IEnumerable<string>> hamsterTextures = new Dictionary<Direction, IEnumerable<string>>
            {
                    {Direction.Stop, new []
                        {
                            ResourceHelper.ReadEmbeddedContent("front_0"),
                        }
                    },
                    {Direction.Down, new []
                    {
                        ResourceHelper.ReadEmbeddedContent("front_1"),
                        ResourceHelper.ReadEmbeddedContent("front_2")
                    }},
                    {Direction.Up, new []
                        {
                            ResourceHelper.ReadEmbeddedContent("back_1"),
                            ResourceHelper.ReadEmbeddedContent("back_2")
                        }
                    },
                    {Direction.Left, new []
                        {
                            ResourceHelper.ReadEmbeddedContent("left_1"),
                            ResourceHelper.ReadEmbeddedContent("left_2")
                        }
                    },
                    {Direction.Right, new []
                        {
                            ResourceHelper.ReadEmbeddedContent("right_1"),
                            ResourceHelper.ReadEmbeddedContent("right_2")
                        }
                    },
                };

            SkGame = new SkGame(enemies!, fieldBackground, hamsterTextures)
            {
                UseGraphicEffects = Device.RuntimePlatform == Device.iOS
            };
            SkGame.StatusChanged += SkGameOnStatusChanged;
            
            GameConfigurator = gameConfigurator;
            
            // Taken from the plugin's static instance; SafePopAsync checks that same instance's
            // popup stack.
            _popupNavigationService = PopupNavigation.Instance;
            _gameProgressService = gameProgressService;
            _adService = adService;

            // Help, restart and pause share CanNavigate, so they are disabled once the level is
            // won or lost, while an ad is showing, or while a navigation is still pending.
            HelpCommand = new AsyncDelegateCommand(OnHelpCommand, CanNavigate);
            SoundCommand = new DelegateCommand(OnSoundCommand);
            RestartCommand = new AsyncDelegateCommand(OnRestartCommand, CanNavigate);
            PauseCommand = new AsyncDelegateCommand(() => OnPauseCommand(), CanNavigate);
            // Play is allowed only from a reset or paused state, never after a win or loss, and
            // not while an ad is showing.
            PlayCommand = new AsyncDelegateCommand(OnPlayCommand, () => (GameStatus.HasFlag(GameStatus.Reseted) || GameStatus.HasFlag(GameStatus.Paused)) && !GameStatus.HasFlag(GameStatus.Won) && !GameStatus.HasFlag(GameStatus.Lost) && AdShowingTask.IsCompleted);
            // Swipes are accepted only while the engine status carries the Started flag.
            SwipeCommand = new DelegateCommand<Direction?>(OnSwipeCommand, direction => SkGame.Status.HasFlag(GameStatus.Started));
        }

        public override void Destroy()
        {
            base.Destroy();

            // The engine is stopped and its handlers detached before Dispose, so no status, death
            // or clip event reaches this object afterward.
            SkGame.Stop();
            SkGame.StatusChanged -= SkGameOnStatusChanged;
            SkGame.EnemyDied -= SkGameOnEnemyDied;
            SkGame.Field.Clipped -= FieldOnClipped;
            SkGame.Dispose();

            _isDestroyed = true;

            if (_popupNavigationService.PopupStack.Any())
            {
                // Remaining popups are closed without awaiting, because Destroy is synchronous.
                _popupNavigationService.PopAllAsync(true);
            }
        }

        public override async void OnSleep()
        {
            base.OnSleep();
            // When the app goes to sleep during play, the game pauses and shows the pause popup; a
            // finished level is left alone so its result popup stays.
            if((GameStatus.HasFlag(GameStatus.Won) || GameStatus.HasFlag(GameStatus.Lost)) is false)
            {
                await OnPauseCommand();
                RaisePropertyChanged(nameof(GameStatus));
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(LevelNavigationParameterKey))
            {
                // Waits for ConfigureGameAsync; if the view never reports its size, this
                // navigation never goes on.
                await _configuringTaskCompletionSource.Task;
                // The navigation value is a 1-based level number that must be boxed as int; for
                // example, level 3 loads Levels[2].
                _currentLevel = SkGameConfig.Levels[(int) parameters[LevelNavigationParameterKey] - 1];
                await SkGame.LoadLevelAsync(_currentLevel);

                // The rules page opens automatically only on first run, and only when the stored
                // results lack key 2 or hold a non-zero time for it; the flag is cleared first, so
                // this happens once.
                if (Settings.IsFirstRun && (Settings.Results.TryGetValue(2, out var levelResult) is false || levelResult != TimeSpan.Zero))
                {
                    Settings.IsFirstRun = false;
                    await NavigationService.NavigateAsync("RulesPage");   
                    await EventsTrackingService.TrackNavigationAsync("help_button", "rules_page", "");
                }
                
                return;
            }

            // Navigating back to the page without a level number pauses the game instead of
            // loading one.
            await OnPauseCommand();
        }

        public async Task ConfigureGameAsync(float width, float height)
        {
            // Derives the playing field from the view size: the margin is width minus
            // width/(unit+1), and half of it insets the left, top and right. For example, width
            // 400, unit 0.25, height 800 gives newWidth 320, x = y = 40 and newHeight 720.
            SkGame.Run();
            
            var unitSize = GameConfigurator.Config.UnitSize;
            var fieldSize = GameConfigurator.Config.FieldSize;

            var unit = unitSize.Width / fieldSize.Width;
            var newWidth = width / (unit + 1);
            var newHeight = height - (width - newWidth);
            var x = (width - newWidth) * 0.5f;
            var y = x;
            
            // Converts the whole game config to engine units for this field rectangle; the same
            // rectangle is then passed to the engine in engine units.
            SkGameConfig = GameConfigurator.ToEngineUnits(x, y, newWidth, newHeight);

            await SkGame.ResetAsync(new GameParameters
            {
                X = CoreUtils.ToEngineUnits(x),
                Y = CoreUtils.ToEngineUnits(y),
                Width = CoreUtils.ToEngineUnits(newWidth),
                Height = CoreUtils.ToEngineUnits(newHeight),
                UnitSize = SkGameConfig.UnitSize,
            });

            // Handlers are attached only after the first reset, so that reset does not play cut
            // sounds or change progress; ResetAsync later reuses the parameters stored by this
            // call.
            SkGame.EnemyDied += SkGameOnEnemyDied;
            SkGame.Field.Clipped += FieldOnClipped;
            // SetResult may only be called once on this source, so a second call to this method
            // would throw here.
            _configuringTaskCompletionSource.SetResult(true);
        }

        private void SkGameOnEnemyDied(object? sender, EventArgs e)
        {
           PerformSoundEffect(SoundEffect.EnemyDeath);
        }

        private void FieldOnClipped(object? sender, GameCore.EventArgs.FieldCutEventArgs e)
        {
            PerformSoundEffect(SoundEffect.Cut);
            // Progress reaches 1 when 80% of the field has been cut: a cut amount of 0.4 gives
            // 0.5, and anything from 0.8 up gives 1.
            GameProgress = MathF.Min(1, e.CutRegionAmount / 0.8f);
        }

        private async Task ShowAdAsync()
        {
            // Shows an interstitial every InterstitialDelay completed levels, then restarts the
            // count from zero; sound is paused and IsBusy is set for the duration.
            var counter = ++_advertCounter;
            if (counter == Constants.InterstitialDelay)
            {
                _advertCounter = 0;
                IsBusy = true;
                SoundService.Instance.Pause();
                // The new ad task is swapped into AdShowingTask so the can-execute checks see it
                // pending; the previous task returned by the exchange is awaited first, then the
                // new one.
                await Interlocked.Exchange(ref AdShowingTask, _adService.ShowInterstitialAdAsync());
                await AdShowingTask;
                SoundService.Instance.Resume();
                IsBusy = false;
            }
        }

        private async Task RequestReviewAsync()
        {
            if (Settings.ShowRate)
            {
                // Level 1 always asks for a review and resets the count without adding to it; on
                // other levels the static win count grows until it reaches RequestReviewDelay.
                if (_currentLevel!.Number == 1 || ++_winCount >= Constants.RequestReviewDelay)
                {
                    _winCount = 0;
                    await _popupNavigationService.PushForResultAsync(new FeedbackPage());
                }
            }
        }

        /// <summary>
        /// async void event handler: every status change is copied into GameStatus, and a win or
        /// loss additionally plays a sound, may show an ad, tracks the result and then pushes the
        /// matching result popup.
        /// </summary>
        private async void SkGameOnStatusChanged(object sender, GameStatusChangedEventArgs e)
        {
            GameStatus = e.Status;
            if (e.Status.HasFlag(GameStatus.Won) || e.Status.HasFlag(GameStatus.Lost))
            {
                LevelFailedPage? failedPopup = default;

                if (e.Status.HasFlag(GameStatus.Lost))
                {
                    PerformSoundEffect(SoundEffect.Defeat);
                    if (BillingHelper.IsSubscriptionExist is false)
                    {
                        await ShowAdAsync();
                    }

                    await EventsTrackingService.TrackLevelLostAsync("level_lost", _currentLevel!.Number, SkGame.Timer.ElapsedTime);

                    // The ad and tracking awaits can outlast the page, so the popup is built only
                    // if Destroy has not run meanwhile.
                    if (_isDestroyed)
                    {
                        return;
                    }

                    failedPopup = new LevelFailedPage
                    {
                        PopupTitle = $"{Localization.Level} {_currentLevel!.Number}",
                        ElapsedTime = SkGame.Timer.ElapsedTime,
                        CanRestore = SkGame.CanRestore && _adService.IsRewardAdReady,
                        HomeCommand = new AsyncDelegateCommand(async () =>
                        {
                            await SafePopAsync();
                            await OnBackCommand();
                            await EventsTrackingService.TrackNavigationAsync("popup_home_button", "home_page", "level_failed");
                        }),
                        RetryCommand = new DelegateCommand(async () =>
                        {
                            await SafePopAsync();
                            await ResetAsync();
                            await EventsTrackingService.TrackLevelRestartAsync("popup_restart_button", _currentLevel!.Number);
                        })
                    };

                    // When the rewarded ad succeeds, the popup closes and the last clip is undone
                    // while the pause popup is shown at the same time; otherwise this same popup
                    // loses its restore option. Sound is paused around the ad in both cases.
                    failedPopup.RetryWithAdvertCommand = new AsyncDelegateCommand(async () =>
                    {
                        SoundService.Instance.Pause();

                        var isRestored = await _adService.ShowRewardedAdAsync();
                        if (isRestored)
                        {
                            await SafePopAsync();
                            await Task.WhenAll(SkGame.ResetLastClipAsync(), OnPauseCommand());
                        }
                        else
                        {
                            failedPopup.CanRestore = false;
                        }
                        
                        SoundService.Instance.Resume();
                    });

                    await _popupNavigationService.PushForResultAsync(failedPopup);

                }
                else if(e.Status.HasFlag(GameStatus.Won))
                {
                    PerformSoundEffect(SoundEffect.Victory);
                    // The stored best time is replaced only when none exists or the new time is
                    // shorter: stored 1:20 with a new 1:05 is saved, while a new 1:30 keeps 1:20.
                    if(_gameProgressService.TryGetResult(_currentLevel!.Number, out var result) is false || 
                       SkGame.Timer.ElapsedTime < result)
                    {
                        _gameProgressService.TrackResult(_currentLevel!.Number, 
                            SkGame.Timer.ElapsedTime);
                    }
                    
                    if (BillingHelper.IsSubscriptionExist is false)
                    {
                        await ShowAdAsync();
                    }

                    // The win reason comes from the EnemiesKilled flag; without that flag the win
                    // is counted as a field cut.
                    await EventsTrackingService.TrackLevelWonAsync("level_won", 
                    _currentLevel!.Number, SkGame.Timer.ElapsedTime, 
                    e.Status.HasFlag(GameStatus.EnemiesKilled) ? "enemies_killed" : "field_cut");
                    
                    await RequestReviewAsync();

                    if (_isDestroyed)
                    {
                        return;
                    }

                    // The boolean passed in is true only when the current level number equals the
                    // level count, which marks the last level.
                    await _popupNavigationService.PushForResultAsync(new LevelCompletePage(_currentLevel!.Number == SkGameConfig.Levels.Count)
                    {
                        PopupTitle = $"{Localization.Level} {_currentLevel!.Number}",
                        ElapsedTime = SkGame.Timer.ElapsedTime,
                        BestElapsedTime = _gameProgressService.TryGetResult(_currentLevel!.Number, out var bestResult) ? bestResult : SkGame.Timer.ElapsedTime,
                        ShareCommand = new DelegateCommand(async () =>
                        {
                            var storeUri = DeviceInfo.Platform == DevicePlatform.Android
                                ? "https://play.google.com/store/apps/details?id=com.lorrelor.zalvotec"
                                : "https://itunes.apple.com/app/idYOUR_APP_STORE_ID";
                            // The share text fills the localized format with the level number and
                            // the elapsed time as minutes:seconds, then adds the store link on a
                            // new line.
                            await Share.RequestAsync(new ShareTextRequest
                            {
                                Title = "ZalvoTec",
                                Text = string.Format(Localization.Sharing,
                                                         _currentLevel!.Number,
                                                         $"{SkGame.Timer.ElapsedTime:mm\\:ss}")
                                                         + Environment.NewLine 
                                                         + storeUri
                            });
                            await EventsTrackingService.TrackShareActionAsync("popup_share_button");
                        }),
                        HomeCommand = new AsyncDelegateCommand(async () =>
                        {
                            await SafePopAsync();
                            await OnBackCommand();
                            await EventsTrackingService.TrackNavigationAsync("popup_home_button", "home_page", "level_win");
                        }),
                        NextCommand = new DelegateCommand(async () =>
                        {
                            await SafePopAsync();
                            
                            // Picks the first configured level with a higher number; on the last
                            // level this is null, so nothing is reset and _currentLevel stays
                            // null.
                            _currentLevel = SkGameConfig.Levels.FirstOrDefault(l => l.Number > _currentLevel!.Number);
                            
                            if (_currentLevel is not null)
                            {
                                await ResetAsync();
                                await EventsTrackingService.TrackLevelLoadAsync("popup_next_button", _currentLevel!.Number);
                            }
                        })
                    });
                }
            }
        }

        private async Task SafePopAsync()
        {
            // Pops only when a popup is open, so the result-popup buttons don't try to pop an
            // empty stack.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any())
            {
                await _popupNavigationService.PopAsync(true);
            }
        }

        private async Task ResetAsync()
        {
            // The engine is reset with the parameters saved by ConfigureGameAsync before the level
            // is reloaded, so the level loads onto a cleared field.
            await SkGame.ResetAsync(SkGame.GameParameter);
            await SkGame.LoadLevelAsync(_currentLevel!);
            _trackSwipe = true; 
            GameProgress = 0f;
        }

        private bool CanNavigate()
        {
            // Navigation-type commands need the level to be neither won nor lost, no ad running
            // and the last navigation finished.
            return (SkGame.Status.HasFlag(GameStatus.Won) || SkGame.Status.HasFlag(GameStatus.Lost)) is false &&
                AdShowingTask.IsCompleted && PopPushExtension.NavigationTask.IsCompleted;
        }

        public void PerformSoundEffect(SoundEffect effect)
        {
            // Each play reads a fresh memory stream from the embedded resource; effects without a
            // case produce no sound.
            switch (effect)
            {
                case SoundEffect.Defeat:
                    SoundService.Instance.Play(ResourceHelper.GetMemoryStream(Sources.DefeatSound));
                    break;
                case SoundEffect.Victory:
                    SoundService.Instance.Play(ResourceHelper.GetMemoryStream(Sources.VictorySound));
                    break;
                case SoundEffect.Swipe:
                    SoundService.Instance.Play(ResourceHelper.GetMemoryStream(Sources.SwipeSound));
                    break;
                case SoundEffect.Cut:
                    SoundService.Instance.Play(ResourceHelper.GetMemoryStream(Sources.CutSound));
                    break;
                case SoundEffect.EnemyDeath:
                    SoundService.Instance.Play(ResourceHelper.GetMemoryStream(Sources.MonsterDeathSound));
                    break;
            }
        }
    }
}
