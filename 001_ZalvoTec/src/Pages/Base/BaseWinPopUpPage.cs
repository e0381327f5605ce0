/*
 * Extends the base pop-up into a win screen that shows the elapsed time and the best time as mm:ss
 * inside two badge images, and adds a share button next to home. Each Setup override calls the
 * base version first, so the base views and Buttons exist before this class adds to them or
 * positions against them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZalvoTec.Converters;
using ZalvoTec.Helpers;
using ZalvoTec.UI;
using ZalvoTec.ViewModels;
using Xamarin.Forms;

namespace ZalvoTec.Pages.Base
{
    public class BaseWinPopUpPage<T> : BasePopUpPage<T> where T : PopUpViewModel
    {
        private TimeSpan _bestElapsedTime;
        private ICommand _shareCommand;
        
        /// <summary>
        /// Shown in the best-time label; setting it updates the label through its binding.
        /// </summary>
        public TimeSpan BestElapsedTime
        {
            get => _bestElapsedTime;
            set
            {
                if (_bestElapsedTime == value)
                    return;
                _bestElapsedTime = value;
                OnPropertyChanged();
            }
        }

        public ICommand ShareCommand
        {
            get => _shareCommand;
            set
            {
                if (_shareCommand == value)
                    return;
                _shareCommand = value;
                OnPropertyChanged();
            }
        }

        protected override void SetupBindings()
        {
            base.SetupBindings();
            
            // The mm\:ss format keeps only minutes and seconds, each as two digits: 83 seconds
            // shows as 01:23, and 1 h 2 min 3 s shows as 02:03.
            _score.SetBinding(Label.TextProperty, new Binding
            {
                Source = this,
                Path = nameof(ElapsedTime),
                Converter = new ToFormattedStringValueConverter<TimeSpan>(),
                ConverterParameter = new Func<TimeSpan, string>(span => $"{span:mm\\:ss}")
            });
            // The font size tracks the badge image's Height with parameter 0.17, so each label
            // scales with the badge behind it.
            _score.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = _scoreImage,
                Path = nameof(Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.17
            });
            _bestScore.SetBinding(Label.TextProperty, new Binding
            {
                Source = this,
                Path = nameof(BestElapsedTime),
                Converter = new ToFormattedStringValueConverter<TimeSpan>(),
                ConverterParameter = new Func<TimeSpan, string>(span => $"{span:mm\\:ss}")
            });
            _bestScore.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = _bestScoreImage,
                Path = nameof(Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.17
            });
            _share.SetBinding(SvgButton.CommandProperty, new Binding
            {
                Source = this,
                Path = nameof(ShareCommand)
            });
        }

        #region Setup

        /// <summary>
        /// These fields are assigned in SetupView and used by SetupBindings and SetupConstraints,
        /// so both of those depend on SetupView having run.
        /// </summary>
        private Image _scoreImage;
        private Image _bestScoreImage;
        
        private SvgButton _share;

        private Label _score;
        private Label _bestScore;

        protected override void SetupView(RelativeLayout rl)
        {
            base.SetupView(rl);
            
            // Share is added before Home, so Share sits on the left of the horizontal row; the
            // base width formula then counts two buttons.
            Buttons.Children.Add(_share = new SvgButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SvgImageSource = new Dictionary<SvgButton.States, string>
                {
                    { SvgButton.States.Default, Sources.PopUpShare },
                    { SvgButton.States.Pressed, Sources.PopUpSharePressed }
                }
            });
            Buttons.Children.Add(Home);
            Constraints.Add(
                rl.Children,
                (_scoreImage = new Image
                {
                    Source = SvgImageSource.FromPath(Sources.PopUpScoreBackground)
                }),
                (_bestScoreImage = new Image
                {
                    Source = SvgImageSource.FromPath(Sources.PopUpBestScoreBackground)
                }),
                (_score = new Label
                {
                    FontFamily = Fonts.Coiny,
                    TextColor = Colors.ScoreTextColor
                }),
                (_bestScore = new Label
                {
                    FontFamily = Fonts.Coiny,
                    TextColor = Colors.BestScoreTextColor
                })
            );
        }
        protected override void SetupConstraints()
        {
            base.SetupConstraints();

            // Both badges are 26% of the background width. The score badge's X is half the page
            // width minus its own current width, and the best badge starts at half the page width,
            // so the two meet at the page centre.
            Constraints.WidthRelativeTo(_scoreImage, PopUpBackgroundImage,
                (p, v) => v.Width * 0.26);
            Constraints.XRelativeTo(_scoreImage, PopUpBackgroundImage,
                (p, v) => p.Width * 0.5 - (_scoreImage.Bounds.Width));
            // Both badges sit below the status label by 0.7 of its height, on the same row.
            Constraints.YRelativeTo(_scoreImage, LevelStatus,
                (p, v) => v.Bounds.Bottom + v.Height * 0.7);

            Constraints.WidthRelativeTo(_bestScoreImage, PopUpBackgroundImage,
                (p, v) => v.Width * 0.26);
            Constraints.XRelativeTo(_bestScoreImage, PopUpBackgroundImage,
                (p, v) => p.Width * 0.5);
            Constraints.YRelativeTo(_bestScoreImage, LevelStatus,
                (p, v) => v.Bounds.Bottom + v.Height * 0.7);
            
            // Each label's top is 36% of the badge height above the badge bottom, and its X
            // subtracts 0.48 of the label's own width from the badge centre, placing it roughly
            // centred.
            Constraints.YRelativeTo(_score, _scoreImage, 
                (p, v) => v.Bounds.Bottom - v.Height * 0.36);
            Constraints.XRelativeTo(_score, _scoreImage, 
                (p, v) => v.Bounds.Center.X - _score.Bounds.Width * 0.48);

            Constraints.YRelativeTo(_bestScore, _bestScoreImage, 
                (p, v) => v.Bounds.Bottom - v.Height * 0.36);
            Constraints.XRelativeTo(_bestScore, _bestScoreImage, 
                (p, v) => v.Bounds.Center.X - _bestScore.Bounds.Width * 0.48);
        }

        #endregion
    }
}
