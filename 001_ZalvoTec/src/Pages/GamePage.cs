/*
 * Hosts the game screen: a SkiaSharp GL canvas on which the view model's SkGame draws every frame,
 * with help, sound, restart and pause buttons, a timer with a progress bar, overlay labels and an
 * ad banner around it. SetupView creates the controls and hooks canvas events, SetupConstraints
 * places them relative to the parent width and safe area, and SetupBindings ties them to view
 * model properties and commands. The canvas render loop is switched on and off with app resume and
 * sleep and with page appearance. Pan gestures become swipe commands, and taps run PlayCommand.
 * The first canvas size change configures the game in pixel units, and the back button pauses a
 * running game or closes popups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalvoTec.Converters;
using ZalvoTec.Core.Enums;
using ZalvoTec.Core.Skia.Models;
using ZalvoTec.Core.Skia.Units;
using ZalvoTec.Helpers;
using ZalvoTec.Pages.Base;
using ZalvoTec.Resources;
using ZalvoTec.Skia.Enums;
using ZalvoTec.UI;
using ZalvoTec.ViewModels;
using Prism.AppModel;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using ProgressBar = ZalvoTec.UI.ProgressBar;

namespace ZalvoTec.Pages
{
    /// <summary>
    /// Implements Prism's IApplicationLifecycleAware so the page is told when the app sleeps and
    /// resumes, on top of its own appear and disappear events.
    /// </summary>
    public class GamePage : BaseConstrainedContentPage<GameViewModel>, IApplicationLifecycleAware
    {
        private SvgButton _help;
        private SvgButton _sound;
        /// <summary>
        /// Besides its visual role, this box is the layout anchor for the timer label, the progress
        /// bar and the top of the canvas.
        /// </summary>
        private BoxView _timerBackground;
        private Label _timer;
        private ProgressBar _progress;
        private SvgButton _restart;
        private SvgButton _pause;
        private SKGLView _glCanvasView;
        private Label _tapToBegin;
        private Label _loading;
        private AdView _advertisement;
        /// <summary>
        /// Kept in a field so Destroy can detach OnPanUpdated from the same instance.
        /// </summary>
        private PanGestureRecognizer _hamsterPanGestureRecognizer;

        /// <summary>
        /// Gate for back presses. While this task is still running, further presses are ignored
        /// instead of starting the same work twice or leaving the game mid-transition.
        /// </summary>
        private Task _backPress = Task.CompletedTask;

        /// <summary>
        /// Restarts continuous redrawing when the app returns to the foreground.
        /// </summary>
        public void OnResume()
        {
            _glCanvasView.HasRenderLoop = true;
        }

        /// <summary>
        /// Stops the render loop and flushes pending GPU work through the GRContext, which is read
        /// with ?. and may be null.
        /// </summary>
        public void OnSleep()
        {
            _glCanvasView.HasRenderLoop = false;
            _glCanvasView.GRContext?.Flush();
        }

        /// <summary>
        /// Turns the render loop back on before the base handling runs, as OnResume does.
        /// </summary>
        protected override void OnAppearing()
        {
            _glCanvasView.HasRenderLoop = true;
            base.OnAppearing();
        }

        /// <summary>
        /// Same stop-and-flush sequence as OnSleep, run before the base handling.
        /// </summary>
        protected override void OnDisappearing()
        {
            _glCanvasView.HasRenderLoop = false;
            _glCanvasView.GRContext?.Flush();
            base.OnDisappearing();
        }

        /// <summary>
        /// Returning true consumes the press, and base.OnBackButtonPressed lets normal navigation
        /// decide.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            var popups = PopupNavigation.Instance;
            
            // While the Started flag is set, back pauses the game and never leaves the page.
            if (ViewModel.GameStatus.HasFlag(GameStatus.Started))
            {
                // A new pause starts only after the previous back-press task has finished, and its
                // task is stored so later presses can check it.
                if (_backPress.IsCompleted)
                    _backPress = ViewModel.OnPauseCommand(false);
                
                return true;
            }

            // A press while an earlier back-press task is pending is consumed and ignored.
            if (!_backPress.IsCompleted)
                return true;

            // Popping is fire-and-forget, so the result below does not wait for the popup to be
            // gone.
            if (popups.PopupStack.LastOrDefault() is PausePage pausePage)
            {
                popups.PopAsync();

                // With SkipBackPress set, closing the pause popup resumes play and the press is
                // consumed; otherwise navigation continues as usual.
                if (pausePage.SkipBackPress)
                {
                    ViewModel.PlayCommand.Execute(this);

                    return true;
                }
                
                return base.OnBackButtonPressed();
            }

            // Any other popups are all closed, and the press still goes on to base handling.
            if (popups.PopupStack.Any())
                popups.PopAllAsync();
            
            return base.OnBackButtonPressed();
        }

        protected override void SetupBindings()
        {
            // ElapsedTime is shown as minutes and seconds; 75 seconds becomes "01:15". The mm part
            // holds only the minutes component, so 3675 seconds also shows "01:15".
            _timer.SetBinding(Label.TextProperty, new Binding {
                Source = ViewModel.SkGame.Timer,
                Path = nameof(ViewModel.SkGame.Timer.ElapsedTime),
                Converter = new ToFormattedStringValueConverter<TimeSpan>(),
                ConverterParameter = new Func<TimeSpan, string>(timeSpan => $"{timeSpan:mm\\:ss}")
            });
                
            // Font size follows the timer background height through FactorValueConverter with
            // factor 0.5, so the text changes size when the background is resized.
            _timer.SetBinding(Label.FontSizeProperty, new Binding {
                Source = _timerBackground,
                Path = nameof(_timerBackground.Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.5
            });
                
            // No Source is set, so this path and the command paths below resolve against the
            // page's binding context.
            _progress.SetBinding(ProgressBar.ProgressProperty, new Binding {
                Path = nameof(GameViewModel.GameProgress)
            });
            
            _tapToBegin.Text = Localization.TapToBegin.ToUpper();
            // The tap-to-begin and loading labels both take their font size from the canvas width
            // with factor 0.1.
            _tapToBegin.SetBinding(Label.FontSizeProperty, new Binding {
                Source = _glCanvasView,
                Path = nameof(_glCanvasView.Width),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.1d
            });

            // Shown only while the game is reset or paused, neither won nor lost, and no ad is
            // still showing. Ad completion is read only when GameStatus changes, because that is
            // the bound path.
            _tapToBegin.SetBinding(IsVisibleProperty, new Binding {
                Path = nameof(GameViewModel.GameStatus),
                Converter = new BoolExpressionValueConverter<GameStatus>(),
                ConverterParameter = new Func<GameStatus, bool>(status => 
                    (status.HasFlag(GameStatus.Reseted) || status.HasFlag(GameStatus.Paused)) && !status.HasFlag(GameStatus.Won) && !status.HasFlag(GameStatus.Lost) && ViewModel.AdShowingTask.IsCompleted)
            });

            _loading.Text = $"{Localization.Loading}...";
            _loading.SetBinding(Label.FontSizeProperty, new Binding {
                Source = _glCanvasView,
                Path = nameof(_glCanvasView.Width),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.1d
            });

            // The loading label is shown exactly while IsBusy is true.
            _loading.SetBinding(IsVisibleProperty, new Binding {
                Path = nameof(GameViewModel.IsBusy)
            });
            
            // When IsMute is false the sound button shows the sound-on images, and when it is true
            // the sound-off images, each with its own pressed state.
            _sound.SetBinding(SvgButton.SvgImageSourceProperty, new Binding {
                Path = nameof(GameViewModel.IsMute),
                Converter = new BoolValueConverter<Dictionary<SvgButton.States, string>>(),
                ConverterParameter = new Func<bool, Dictionary<SvgButton.States, string>>(b => !b
                    ? new Dictionary<SvgButton.States, string>
                    {
                        { SvgButton.States.Default, Sources.SoundOn },
                        { SvgButton.States.Pressed, Sources.SoundOnPressed }
                    }
                    : new Dictionary<SvgButton.States, string>
                    {
                        { SvgButton.States.Default, Sources.SoundOff },
                        { SvgButton.States.Pressed, Sources.SoundOffPressed }
                    })
            });

            _help.SetBinding(SvgButton.CommandProperty, nameof(GameViewModel.HelpCommand));
            _sound.SetBinding(SvgButton.CommandProperty, nameof(GameViewModel.SoundCommand));
            _restart.SetBinding(SvgButton.CommandProperty, nameof(GameViewModel.RestartCommand));
            _pause.SetBinding(SvgButton.CommandProperty, nameof(GameViewModel.PauseCommand));
        }

        /// <summary>
        /// All controls are added in one call. Their order in Children is the initial stacking
        /// order before the RaiseChild calls below.
        /// </summary>
        protected override void SetupView(RelativeLayout rl)
        {
            rl.BackgroundColor = Colors.Black;
            
            rl.Children.Add(
                _help = new SvgButton {
                    SvgImageSource = new Dictionary<SvgButton.States, string> {
                        { SvgButton.States.Default, Sources.Help },
                        { SvgButton.States.Pressed, Sources.HelpPressed }
                    }
                },
                _sound = new SvgButton(),
                _timerBackground = new BoxView {
                    BackgroundColor = Colors.TimerBackgroundColor,
                    CornerRadius = new CornerRadius(15d)
                },
                _timer = new Label {
                    TextColor = Colors.White,
                    FontFamily = Fonts.Coiny,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                },
                _progress = new ProgressBar {
                    BackgroundColor = Color.Transparent, // Do not delete or animation will be wrong!
                    ProgressBackgroundColor = Colors.ProgressBackgroundColor,
                    ProgressColor = Colors.ProgressColor
                },
                _restart = new SvgButton {
                    SvgImageSource = new Dictionary<SvgButton.States, string> {
                        { SvgButton.States.Default, Sources.Restart },
                        { SvgButton.States.Pressed, Sources.RestartPressed }
                    }
                },
                _pause = new SvgButton {
                    SvgImageSource = new Dictionary<SvgButton.States, string> {
                        { SvgButton.States.Default, Sources.Pause },
                        { SvgButton.States.Pressed, Sources.PausePressed }
                    }
                },
                _glCanvasView = new SKGLView {
                    HasRenderLoop = true
                },
                _tapToBegin = new Label {
                    TextColor = Colors.White50,
                    FontFamily = Fonts.Coiny,
                    InputTransparent = true
                },
                _loading = new Label {
                    TextColor = Colors.White,
                    FontFamily = Fonts.Coiny,
                    InputTransparent = true
                },
                _advertisement = new AdView());
            
            // The paint handler is attached before ConfigureGame so drawing is in place when the
            // first size change configures the game.
            _glCanvasView.PaintSurface += OnPaintSurface;
            ConfigureGame();

            _hamsterPanGestureRecognizer = new PanGestureRecognizer();
            _hamsterPanGestureRecognizer.PanUpdated += OnPanUpdated;
            _glCanvasView.GestureRecognizers.Add(_hamsterPanGestureRecognizer);
            // A tap anywhere on the canvas runs PlayCommand with no parameter, while pans go to
            // OnPanUpdated.
            _glCanvasView.GestureRecognizers.Add(new TapGestureRecognizer {
                Command = ViewModel.PlayCommand
            });

            // The canvas is raised first and the two labels after it, so the labels end up on top.
            // Their InputTransparent setting lets taps and pans pass through to the canvas.
            rl.RaiseChild(_glCanvasView);
            rl.RaiseChild(_tapToBegin);
            rl.RaiseChild(_loading);
            
            // Hiding the ad does not give its space back, because the canvas height always
            // subtracts AdFrameSize.
            _advertisement.IsVisible = !BillingHelper.IsSubscriptionExist;
        }

        /// <summary>
        /// Almost every size is a fraction of the parent width, so the buttons stay square: on a
        /// 400-wide parent each is 48 by 48, with its top at 8 plus SafeArea.Top.
        /// </summary>
        protected override void SetupConstraints()
        {
            // Buttons
            _help.XRelativeToParent(p => p.Width * 0.04);
            _help.YRelativeToParent(p => p.Width * 0.02 + SafeArea.Top);
            _help.WidthRelativeToParent(p => p.Width * 0.12);
            _help.HeightRelativeToParent(p => p.Width * 0.12);

            _sound.XRelativeTo(_help, (p, v) => v.Bounds.Right + p.Width * 0.02);
            _sound.YRelativeToParent(p => p.Width * 0.02 + SafeArea.Top);
            _sound.WidthRelativeToParent(p => p.Width * 0.12);
            _sound.HeightRelativeToParent(p => p.Width * 0.12);

            // The pause button's right edge sits 4% in from the parent's right, so it needs its
            // own width. At width 400 with a 48-wide button, X is 400 - 16 - 48 = 336.
            _pause.XAfterSized(Constraint.RelativeToParent(p => p.Width - p.Width * 0.04 - _pause.Width));
            _pause.YRelativeToParent(p => p.Width * 0.02 + SafeArea.Top);
            _pause.WidthRelativeToParent(p => p.Width * 0.12);
            _pause.HeightRelativeToParent(p => p.Width * 0.12);

            // Restart goes left of pause with a 2% gap. Continuing the example, X is 336 - 8 - 48
            // = 280.
            _restart.XAfterSized(Constraint.RelativeToView(_pause, (p, v) => v.Bounds.Left - p.Width * 0.02 - _restart.Width));
            _restart.YRelativeToParent(p => p.Width * 0.02 + SafeArea.Top);
            _restart.WidthRelativeToParent(p => p.Width * 0.12);
            _restart.HeightRelativeToParent(p => p.Width * 0.12);

            // Timer
            _timerBackground.CenterHorizontal();
            // The timer box is 30% of the width and the same height and top as the buttons.
            _timerBackground.YRelativeToParent(p => p.Width * 0.02 + SafeArea.Top);
            _timerBackground.WidthRelativeToParent(p => p.Width * 0.30);
            _timerBackground.HeightRelativeToParent(p => p.Width * 0.12);

            // The timer label covers the background box exactly, so its centered text is centered
            // on the box.
            _timer.XRelativeTo(_timerBackground, (p, v) => v.X);
            _timer.YRelativeTo(_timerBackground, (p, v) => v.Y);
            _timer.WidthRelativeTo(_timerBackground, (p, v) => v.Width);
            _timer.HeightRelativeTo(_timerBackground, (p, v) => v.Height);

            // Progress
            _progress.WidthRelativeTo(_timerBackground, (p, v) => v.Width * 0.8);
            // The bar's bottom edge sits 1.5 heights above the box bottom. For a 48-high box the
            // bar is 3.84 high and its top is 9.6 above the box bottom.
            _progress.HeightRelativeTo(_timerBackground, (p, v) => v.Height * 0.08);
            _progress.YAfterSized(Constraint.RelativeToView(_timerBackground, (p, v) => v.Bounds.Bottom - _progress.Height * 2.5));
            _progress.CenterHorizontalIn(_timerBackground);

            // Canvas
            _glCanvasView.CenterHorizontal();
            // The canvas fills from the timer box's bottom down to just above the ad slot and the
            // bottom safe area. With a parent height of 800, box bottom 56, safe bottom 0 and
            // AdFrameSize 50, it is 694 high.
            _glCanvasView.YAfterSized(Constraint.RelativeToView(_timerBackground, (p, v) => v.Bounds.Bottom));
            _glCanvasView.WidthRelativeToParent(p => p.Width);
            _glCanvasView.HeightRelativeTo(_timerBackground, (p, v) => p.Height - v.Bounds.Bottom - SafeArea.Bottom - AdFrameSize);

            _advertisement.WidthRelativeToParent(p => p.Width);
            _advertisement.HeightRelativeToParent(p => AdFrameSize);
            // The ad slot is anchored to the bottom, just above the bottom safe area.
            _advertisement.YRelativeToParent(p => p.Bounds.Bottom - SafeArea.Bottom - AdFrameSize);

            // Tap to begin label
            _tapToBegin.CenterIn(_glCanvasView);

            //Loading label
            _loading.CenterIn(_glCanvasView);
        }

        /// <summary>
        /// The direction is taken from the larger cumulative offset and sent on every Running
        /// update, so SwipeCommand can receive many calls during one gesture.
        /// </summary>
        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // TotalX -30 with TotalY 10 gives Left. A tie counts as vertical, so 0 and 0
                    // gives Up.
                    if (Math.Abs(e.TotalX) > Math.Abs(e.TotalY))
                        ViewModel.SwipeCommand.Execute(e.TotalX > 0 ? Direction.Right : Direction.Left);
                    else
                        ViewModel.SwipeCommand.Execute(e.TotalY > 0 ? Direction.Down : Direction.Up);
                    
                    break;
                // The swipe sound plays once, when the gesture starts.
                case GestureStatus.Started:
                    ViewModel.PerformSoundEffect(SoundEffect.Swipe);
                    break;
                case GestureStatus.Completed:
                    break;
                case GestureStatus.Canceled:
                    break;
                default:
                    // Any status value outside the four handled ones throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ConfigureGame()
        {
            // With no canvas there is nothing to measure, so no handler is attached.
            if (_glCanvasView is null) return;
            
            _glCanvasView.SizeChanged += OnSizeChanged;

            // The handler removes itself first, so only the first size change can start
            // configuration.
            async void OnSizeChanged(object s, EventArgs e)
            {
                _glCanvasView.SizeChanged -= OnSizeChanged;
                
                // Configuration runs only while the game is still Undefined. Sizes are multiplied by
                // App.Scale, so a 400 x 600 canvas at scale 3 is passed as 1200 x 1800.
                if (ViewModel.GameStatus == GameStatus.Undefined)
                {
                    await ViewModel.ConfigureGameAsync(
                        (float) (_glCanvasView.Width * App.Scale),
                        (float) (_glCanvasView.Height * App.Scale));
                }
            }
        }

        /// <summary>
        /// Each frame clears the canvas, lets SkGame draw, then flushes. An exception is written to
        /// the console and does not propagate out of the paint handler.
        /// </summary>
        private void OnPaintSurface(object sender, SKPaintGLSurfaceEventArgs e)
        {
            try
            {
                e.Surface.Canvas.Clear();
                ViewModel.SkGame.Draw(e.Surface.Canvas);

                e.Surface.Canvas.Flush();
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc);
            }
        }

        /// <summary>
        /// After the base teardown, this detaches the handlers that SetupView attached, so the
        /// canvas and recognizer no longer call into this page.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            
            _glCanvasView.PaintSurface -= OnPaintSurface;
            _hamsterPanGestureRecognizer.PanUpdated -= OnPanUpdated;
        }
    }
}
