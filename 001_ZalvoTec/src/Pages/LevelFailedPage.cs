/*
 * Shows the popup after a failed level: a failure status, home and retry buttons, a secondary
 * panel holding a message and the elapsed time as a score, and an optional button for replaying
 * after an advert. SetupView builds the views. SetupBindings fills in the text, ties font sizes to
 * background heights, and binds the buttons to RetryCommand and RetryWithAdvertCommand.
 * SetupConstraints lays the panel out under the status and the advert button under the popup
 * image. CanRestore decides whether the advert button and its label are visible, both when they
 * are created and whenever it changes later.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZalvoTec.Converters;
using ZalvoTec.Helpers;
using ZalvoTec.Pages.Base;
using ZalvoTec.UI;
using ZalvoTec.ViewModels;
using Xamarin.Forms;

namespace ZalvoTec.Pages
{
    public class LevelFailedPage : BasePopUpPage<PopUpViewModel>
    {
        private ICommand _retryCommand;
        private ICommand _retryWithAdvertCommand;
        private bool _canRestore;
        /// <summary>
        /// Panel behind the message and score; their font sizes and positions are all derived from
        /// its size.
        /// </summary>
        private Image _secondaryBackground;
        private SvgButton _advertBackground;
        private Label _advertText;
        private Label _text;
        private Label _score;
        private SvgButton _retry;
        
        public ICommand RetryCommand
        {
            get => _retryCommand;
            set
            {
                if (Equals(_retryCommand, value))
                    return;

                _retryCommand = value;
                OnPropertyChanged();
            }
        }

        public ICommand RetryWithAdvertCommand
        {
            get => _retryWithAdvertCommand;
            set
            {
                if (Equals(_retryWithAdvertCommand, value))
                    return;

                _retryWithAdvertCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Visibility is applied in two places: SetupView reads CanRestore for the initial
        /// IsVisible, and this setter updates the views after that.
        /// </summary>
        public bool CanRestore
        {
            get => _canRestore;
            set
            {
                if (_canRestore == value)
                    return;

                _canRestore = value;
                OnPropertyChanged();

                // A value set before SetupView has built the views is only stored here; the
                // IsVisible initializers pick it up when the views are created.
                if (_advertText == null || _advertBackground == null)
                    return;

                _advertText.IsVisible = value;
                _advertBackground.IsVisible = value;
            }
        }

        protected override void SetupBindings()
        {
            base.SetupBindings();
            LevelStatus.Text = ZalvoTec.Resources.Localization.LevelFailed;
            LevelStatus.TextColor = Colors.LevelFailedColor;

            // The message text scales with the panel height using factor 0.2, while both score
            // spans use 0.18, so the score reads slightly smaller than the message.
            _text.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = _secondaryBackground,
                Path = nameof(_secondaryBackground.Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.2
            });
            
            var scoreTitleSpan = new Span
            {
                Text = ZalvoTec.Resources.Localization.Score + ": ",
                TextColor = Colors.Grey,
                FontFamily = Fonts.Coiny
            };
            var scoreValueSpan = new Span
            {
                TextColor = Colors.White,
                FontFamily = Fonts.Coiny
            };
            
            scoreTitleSpan.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = _secondaryBackground,
                Path = nameof(_secondaryBackground.Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.18
            });
            // The value span shows the page's ElapsedTime, formatted by the function passed as the
            // converter parameter. Because mm\:ss keeps only the minutes and seconds parts, 83
            // seconds shows as 01:23, and one hour, two minutes and three seconds shows as 02:03.
            scoreValueSpan.SetBinding(Span.TextProperty, new Binding
            {
                Source = this,
                Path = nameof(ElapsedTime),
                Converter = new ToFormattedStringValueConverter<TimeSpan>(),
                ConverterParameter = (Func<TimeSpan, string>)(span => $"{span:mm\\:ss}") 
            });
            scoreValueSpan.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = _secondaryBackground,
                Path = nameof(_secondaryBackground.Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.18
            });

            // The advert label's size follows the outer popup image rather than the panel, with
            // factor 0.04.
            _advertText.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = PopUpBackgroundImage,
                Path = nameof(PopUpBackgroundImage.Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.04
            });
            
            // The spans are attached after their bindings are set up. The title span is fixed
            // text, and only the value span changes with ElapsedTime.
            _score.FormattedText = new FormattedString
            {
                Spans =
                {
                    scoreTitleSpan,
                    scoreValueSpan
                }
            };
            _retry.SetBinding(SvgButton.CommandProperty, new Binding
            {
                Source = this,
                Path = nameof(RetryCommand)
            });
            // The advert background itself is the tappable button that runs
            // RetryWithAdvertCommand.
            _advertBackground.SetBinding(SvgButton.CommandProperty, new Binding
            {
                Source = this,
                Path = nameof(RetryWithAdvertCommand)
            });
        }

        protected override void SetupView(RelativeLayout rl)
        {
            base.SetupView(rl);
            // Home comes from the base popup and is placed before retry in the button row.
            Buttons.Children.Add(Home);
            Buttons.Children.Add(_retry = new SvgButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SvgImageSource = new Dictionary<SvgButton.States, string>
                {
                    {SvgButton.States.Default, Sources.PopUpRetry},
                    {SvgButton.States.Pressed, Sources.PopUpRetryPressed}
                }
            });
            
            // Children added later are drawn above earlier ones, so the message and score sit on
            // the panel and the advert label sits over its button. The label is input-transparent,
            // so taps reach the button beneath.
            rl.Children.Add(
                new View[]
                {
                    _secondaryBackground = new Image
                    {
                        Source = SvgImageSource.FromPath(Sources.LevelFailedBackground)
                    },
                    _text = new Label
                    {
                        Text = ZalvoTec.Resources.Localization.LevelFailedText,
                        TextColor = Colors.White,
                        FontFamily = Fonts.Coiny,
                        LineBreakMode = LineBreakMode.WordWrap
                    },
                    _score = new Label(),
                    _advertBackground = new SvgButton
                    {
                        SvgImageSource = new Dictionary<SvgButton.States, string>
                        {
                            {SvgButton.States.Default, Sources.LevelFailedRetryBackground},
                            {SvgButton.States.Pressed, Sources.LevelFailedRetryPressedBackground}
                        },
                        IsVisible = CanRestore
                    },
                    _advertText = new Label
                    {
                        Text = ZalvoTec.Resources.Localization.ViewAdvertToReplay,
                        TextColor = Colors.White,
                        FontFamily = Fonts.Coiny,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        InputTransparent = true,
                        LineBreakMode = LineBreakMode.WordWrap,
                        IsVisible = CanRestore
                    },
                });
        }
        
        protected override void SetupConstraints()
        {
            base.SetupConstraints();
            
            // The panel's top is the status bottom plus half the status height, and the panel is
            // 75% of the popup image width, centered.
            _secondaryBackground.YRelativeTo(LevelStatus, (p, v) => v.Bounds.Bottom + v.Height * 0.5);
            _secondaryBackground.WidthRelativeTo(PopUpBackgroundImage, (p, v) => v.Width * 0.75);
            _secondaryBackground.CenterHorizontal();
            
            // The message's bottom lands at the panel top plus 18% of the panel width, which is
            // exactly where the score's top is placed, so the message sits directly above the
            // score. A panel at top 300 and width 400 puts both at 372.
            _text.YAfterSized(Constraint.RelativeToView(_secondaryBackground,
                (p, v) => v.Bounds.Top + _secondaryBackground.Width * 0.18 - _text.Height));
            // The message and score share the same left edge, 30% into the panel; the message
            // takes 66% of the panel width and 30% of its height.
            _text.XRelativeTo(_secondaryBackground, (p, v) => v.Bounds.Left + v.Width * 0.3);
            _text.WidthRelativeTo(_secondaryBackground, (p, v) => v.Width * 0.66);
            _text.HeightRelativeTo(_secondaryBackground, (p, v) => v.Height * 0.3);
           
            
            _score.YAfterSized(Constraint.RelativeToView(_secondaryBackground,
                (p, v) => v.Bounds.Top + _secondaryBackground.Width * 0.18));
            _score.XRelativeTo(_secondaryBackground, (p, v) => v.Bounds.Left + v.Width * 0.3);
      
            // The advert button spans 80% of the parent width starting at 10%, so it is centered,
            // and its height is 18% of that width. A parent 400 wide gives x 40, width 320 and
            // height 57.6, placed below the popup image with a gap of 2% of the image height.
            _advertBackground.XRelativeToParent(p => p.Width * 0.1);
            _advertBackground.YRelativeTo(PopUpBackgroundImage, (p, v) => v.Bounds.Bottom + v.Height * 0.02);
            _advertBackground.WidthRelativeToParent(p => p.Width * 0.8);
            _advertBackground.HeightRelativeToParent(p => p.Width * 0.8 * 0.18);
            // The label covers the middle 60% of the button, starting 20% in, at full height, so
            // the centered text stays inside the button's inner area.
            _advertText.XRelativeTo(_advertBackground, (p, v) => v.X + v.Width * 0.2 );
            _advertText.YRelativeTo(_advertBackground, (p, v) => v.Y);
            _advertText.WidthRelativeTo(_advertBackground, (p, v) => v.Width * 0.6);
            _advertText.HeightRelativeTo(_advertBackground, (p, v) => v.Height);
        }
    }
}
