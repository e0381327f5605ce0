/*
 * Shows a pause popup with a title and three icon buttons: continue at the center, home to its
 * left and restart to its right. The buttons bind to the page's own HomeCommand, ContinueCommand
 * and RestartCommand properties, not to the view model, so the code that opens the popup supplies
 * the actions by setting those properties. Each setter raises a change notification only when the
 * value really changes. SetupView creates the controls that SetupBindings and SetupConstraints
 * depend on.
 */
using ZalvoTec.Pages.Base;
using ZalvoTec.Resources;
using ZalvoTec.UI;
using ZalvoTec.ViewModels;
using ZalvoTec.Converters;
using ZalvoTec.Helpers;
using Prism.Navigation;
using Prism.Unity;
using Rg.Plugins.Popup.Contracts;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace ZalvoTec.Pages
{
    public class PausePage : BaseConstrainedPopupPage<PopUpViewModel>
    {
        /// <summary>
        /// Starts as true. The setter returns early on an equal value, so repeated assignments
        /// raise no notification.
        /// </summary>
        bool _skipBackPress = true;
        public bool SkipBackPress
        {
            get => _skipBackPress;
            set
            {
                if (_skipBackPress == value)
                    return;
                _skipBackPress = value;
                OnPropertyChanged();
            }
        }

        ICommand _homeCommand;
        public ICommand HomeCommand
        {
            get => _homeCommand;
            set
            {
                // The static object.Equals treats two nulls as equal and never calls a method on a
                // null command. Assigning null twice, or the same command instance twice, is
                // therefore a no-op.
                if (Equals(_homeCommand, value))
                    return;
                _homeCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _continueCommand;
        public ICommand ContinueCommand
        {
            get => _continueCommand;
            set
            {
                if (Equals(_continueCommand, value))
                    return;
                _continueCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand _restartCommand;
        public ICommand RestartCommand
        {
            get => _restartCommand;
            set
            {
                if (Equals(_restartCommand, value))
                    return;
                _restartCommand = value;
                OnPropertyChanged();
            }
        }

        Label _pause;
        SvgButton _home, _continue, _restart;

        protected override void SetupBindings()
        {
            _pause.Text = Localization.Pause.ToUpper();
            // The Source is the Content object present when bindings are set up. The title's font
            // size follows Content's Height, with converter parameter 0.06.
            _pause.SetBinding(Label.FontSizeProperty, new Binding { Source = Content, Path = nameof(Height), Converter = new FactorValueConverter(), ConverterParameter = 0.06 });

            // Source = this makes each button track the page property. A command assigned after
            // setup still reaches the button through the change notification in its setter.
            _home.SetBinding(SvgButton.CommandProperty, new Binding { Source = this, Path = nameof(HomeCommand) });
            _continue.SetBinding(SvgButton.CommandProperty, new Binding { Source = this, Path = nameof(ContinueCommand) });
            _restart.SetBinding(SvgButton.CommandProperty, new Binding { Source = this, Path = nameof(RestartCommand) });
        }

        protected override void SetupView(RelativeLayout rl)
        {
            // The layout is made transparent, so whatever sits behind the popup shows through
            // around the buttons.
            rl.BackgroundColor = Color.Transparent;

            rl.Children.Add(_pause = new Label { FontFamily = Fonts.Coiny, TextColor = Colors.White, HorizontalTextAlignment = TextAlignment.Center },
                _home = new SvgButton
                {
                    SvgImageSource = new Dictionary<SvgButton.States, string>
                    {
                        [SvgButton.States.Default] = Sources.Home,
                        [SvgButton.States.Pressed] = Sources.HomePressed
                    },
                },

                _continue = new SvgButton
                {
                    SvgImageSource = new Dictionary<SvgButton.States, string>
                    {
                        [SvgButton.States.Default] = Sources.Play,
                        [SvgButton.States.Pressed] = Sources.PlayPressed
                    },
                },

                _restart = new SvgButton
                {
                    SvgImageSource = new Dictionary<SvgButton.States, string>
                    {
                        [SvgButton.States.Default] = Sources.Restart,
                        [SvgButton.States.Pressed] = Sources.RestartPressed
                    },
                }
                );

        }

        protected override void SetupConstraints()
        {
            // The title's own height goes into its position, leaving a gap of half its height
            // above the continue button. For a 48-tall label and the button top at 350, y = 350 -
            // 72 = 278, which puts its bottom at 326.
            _pause
               .YAfterSized(Constraint.RelativeToView(_continue, (p, v) => _continue.Bounds.Top - _pause.Height * 1.5))
               .WidthRelativeToParent(p => p.Width);

            // The button is square at a quarter of the layout width and vertically centered using
            // its own Height. For a 400 × 800 layout at the origin, it is 100 square with y = 400
            // - 50 = 350 and, after horizontal centering, x = 150.
            _continue
              .WidthRelativeToParent(p => p.Width * 0.25)
              .HeightRelativeToParent(p => p.Width * 0.25)
              .YAfterSized(Constraint.RelativeToParent(p => p.Bounds.Center.Y - _continue.Height * 0.5))
              .CenterHorizontal();

            // The home button is 60 wide for a 400-wide layout. It is placed 1.2 of its own width
            // left of the continue button, x = 150 - 72 = 78, which leaves a 12 gap.
            _home
              .WidthRelativeToParent(p => p.Width * 0.15)
              .HeightRelativeToParent(p => p.Width * 0.15)
              .XAfterSized(Constraint.RelativeToView(_continue, (p, v) => v.Bounds.Left - _home.Width * 1.2))
              .CenterVerticalIn(_continue);


            // The restart button starts 0.2 of its own width right of the continue button, x = 250
            // + 12 = 262. This mirrors the 12 gap on the home side.
            _restart
              .WidthRelativeToParent(p => p.Width * 0.15)
              .HeightRelativeToParent(p => p.Width * 0.15)
              .XAfterSized(Constraint.RelativeToView(_continue, (p, v) => v.Bounds.Right + _restart.Width * 0.2))
              .CenterVerticalIn(_continue);
        }
    }
}
