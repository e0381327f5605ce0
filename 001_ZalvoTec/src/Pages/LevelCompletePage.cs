/*
 * Shows the win popup after a level: a status line, a next button wired to NextCommand, and a
 * faded last-level note placed under the status. SetupView creates the note and the button,
 * SetupBindings sets the default completion text and binds the note's font size and the button's
 * command, and SetupConstraints places the note. The constructor then removes one of those two
 * views depending on isLastLevel, so the setup steps must already have built them when its body
 * runs.
 */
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
    public class LevelCompletePage : BaseWinPopUpPage<PopUpViewModel>
    {
        private ICommand _nextCommand;
        private SvgButton _next;
        private Label _lastLevelTitle;

        public ICommand NextCommand
        {
            get => _nextCommand;
            set
            {
                // Assigning the same command again returns early, so bound views are not told
                // about a change that did not happen.
                if (Equals(_nextCommand, value))
                    return;

                _nextCommand = value;
                OnPropertyChanged();
            }
        }
        
        /// <summary>
        /// Expects _next and _lastLevelTitle to exist when this body runs, because the base
        /// constructor runs first. The congratulation text set here replaces the completion text
        /// that SetupBindings assigned.
        /// </summary>
        public LevelCompletePage(bool isLastLevel)
        {
            // On the last level there is nothing to advance to, so only the note stays and the
            // status congratulates. On any other level the note is dropped and the next button
            // stays.
            if (isLastLevel)
            {
                Buttons.Children.Remove(_next);
                LevelStatus.Text = ZalvoTec.Resources.Localization.LevelCongrats;
                LevelStatus.TextColor = Colors.LevelCongratsColor;
            }
            else
            {
                ((RelativeLayout)Content).Children.Remove(_lastLevelTitle);
            }
        }
        
        protected override void SetupBindings()
        {
            base.SetupBindings();
            LevelStatus.Text = ZalvoTec.Resources.Localization.LevelComplete;
            LevelStatus.TextColor = Colors.LevelCompleteColor;
            // The note's font size tracks the popup background's height through
            // FactorValueConverter with 0.04, so it rescales as that image is laid out.
            _lastLevelTitle.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = PopUpBackgroundImage,
                Path = nameof(PopUpBackgroundImage.Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.04
            });
            // Binding to the page itself lets NextCommand be assigned at any time; the button
            // picks up each new value through OnPropertyChanged.
            _next.SetBinding(SvgButton.CommandProperty, new Binding
            {
                Source = this,
                Path = nameof(NextCommand)
            });
        }
        
        protected override void SetupView(RelativeLayout rl)
        {
            base.SetupView(rl);
            // The note starts at a constant x of 0 with no other constraints; SetupConstraints
            // centers it and sets its y.
            rl.Children.Add(_lastLevelTitle = new Label
            {
                FontFamily = Fonts.Coiny,
                Text = ZalvoTec.Resources.Localization.LastLevelText,
                TextColor = Colors.LastLevelTitleColor,
                Opacity = 0.5
            }, Constraint.Constant(0), yConstraint: null,
                heightConstraint: null, widthConstraint: null);

            Buttons.Children.Add(_next = new SvgButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SvgImageSource = new Dictionary<SvgButton.States, string>
                {
                    {SvgButton.States.Default, Sources.PopUpNext},
                    {SvgButton.States.Pressed, Sources.PopUpNextPressed}
                }
            });
        }
        
        protected override void SetupConstraints()
        {
            base.SetupConstraints();
            _lastLevelTitle.CenterHorizontal();
            // The note's top is the status bottom plus 11% of the status height. A status ending
            // at 200 with a height of 40 puts the note at 204.4.
            _lastLevelTitle.YRelativeTo(LevelStatus, (p, v) => v.Bounds.Bottom + v.Height * 0.11);
        }
    }
}
