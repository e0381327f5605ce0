/*
 * Base layout for game pop-ups built on a RelativeLayout: a background image, a title, a status
 * label and a horizontal row of buttons, all placed relative to that image. SetupView creates the
 * views, SetupBindings ties text, font sizes and the home command to them, and SetupConstraints
 * positions them, so both of the latter need SetupView to have run first. Font sizes follow the
 * background image's rendered height, so text scales with the pop-up. The home button is created
 * here, but placing it is left to subclasses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using ZalvoTec.Converters;
using ZalvoTec.Helpers;
using ZalvoTec.UI;
using ZalvoTec.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ZalvoTec.Pages.Base
{
    public abstract class BasePopUpPage<T> : BaseConstrainedPopupPage<T> 
        where T : PopUpViewModel
    {
        private TimeSpan _elapsedTime;
        private string _title;
        private ICommand _homeCommand;
        private Image _popUpBackgroundImage;
        private Label _popupTitleLabel;
        private Label _levelStatus;
        private StackLayout _buttonsContainer;
        private SvgButton _home;

        #region Properties

        public TimeSpan ElapsedTime
        {
            get => _elapsedTime;
            set
            {
                if (_elapsedTime == value)
                    return;
                _elapsedTime = value;
                OnPropertyChanged();
            }
        }

        public string PopupTitle
        {
            get => _title;
            set
            {
                if (_title == value)
                    return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public ICommand HomeCommand
        {
            get => _homeCommand;
            set
            {
                if (_homeCommand == value)
                    return;
                _homeCommand = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Views
        /// <summary>
        /// The view properties have private setters and are assigned only inside SetupView; each
        /// assignment raises PropertyChanged like the public properties do.
        /// </summary>
        protected Image PopUpBackgroundImage
        {
            get => _popUpBackgroundImage;
            private set
            {
                if (_popUpBackgroundImage == value)
                    return;
                _popUpBackgroundImage = value;
                OnPropertyChanged();
            }
        }
        
        protected Label PopupTitleLabel
        {
            get => _popupTitleLabel;
            private set
            {
                if (_popupTitleLabel == value) 
                    return;
                _popupTitleLabel = value;
                OnPropertyChanged();
            }
        }

        protected Label LevelStatus
        {
            get => _levelStatus;
            private set
            {
                if (_levelStatus == value) 
                    return;
                _levelStatus = value;
                OnPropertyChanged();
            }
        }

        protected StackLayout Buttons
        {
            get => _buttonsContainer;
            private set
            {
                if (_buttonsContainer == value) 
                    return;
                _buttonsContainer = value;
                OnPropertyChanged();
            }
        }

        protected SvgButton Home
        {
            get => _home;
            private set
            {
                if (_home == value)
                    return;
                _home = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Setup

        protected override void SetupBindings()
        {
            PopupTitleLabel.SetBinding(Label.TextProperty, new Binding
            {
                Source = this,
                Path = nameof(PopupTitle)
            });
            // nameof(Height) yields the string "Height", so the font-size bindings follow the
            // background image's own Height, not the page's; FactorValueConverter with parameter
            // 0.092 turns that height into the title's font size.
            PopupTitleLabel.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = PopUpBackgroundImage,
                Path = nameof(Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.092
            });
            // The status label uses the larger parameter 0.12 against the same image height.
            LevelStatus.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = PopUpBackgroundImage,
                Path = nameof(Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.12
            });
            // Binding to HomeCommand lets a caller assign the command later; replacing it updates
            // the button through PropertyChanged.
            Home.SetBinding(SvgButton.CommandProperty, new Binding
            {
                Source = this,
                Path = nameof(HomeCommand)
            });
        }
        protected override void SetupView(RelativeLayout rl)
        {
            // Home is created but not added to the layout; subclasses decide where it goes, as
            // BaseWinPopUpPage does by adding it to Buttons.
            Home = new SvgButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SvgImageSource = new Dictionary<SvgButton.States, string>
                {
                    { SvgButton.States.Default, Sources.PopUpHome },
                    { SvgButton.States.Pressed, Sources.PopUpHomePressed }
                }
            };
            
            // The assignments inside the argument list store each new view in its property before
            // Constraints.Add places all four in rl.Children, so later steps can reach them
            // through those properties.
            Constraints.Add(
                rl.Children,
                (PopUpBackgroundImage = new Image
                {
                    Source = SvgImageSource.FromPath(Sources.BasePopUpBackground)
                }),
                (PopupTitleLabel = new Label
                {
                    TextColor = Color.White,
                    FontFamily = Fonts.Coiny
                }),
                (LevelStatus = new Label
                {
                    TextColor = Color.Red,
                    FontFamily = Fonts.Coiny
                }),
                (Buttons = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 4d
                })
            );
        }
        protected override void SetupConstraints()
        {
            // Every other view is placed relative to this image, which takes 90% of the page width
            // and is centred on both axes.
            Constraints.WidthRelativeToParent(PopUpBackgroundImage, p => p.Width * 0.9f);
            Constraints.CenterHorizontal(PopUpBackgroundImage);
            Constraints.CenterVertical(PopUpBackgroundImage);
            
            Constraints.CenterHorizontal(PopupTitleLabel);
            Constraints.YRelativeTo(PopupTitleLabel, PopUpBackgroundImage,
                (p, v) => v.Bounds.Top + v.Height * 0.03);
            
            Constraints.CenterHorizontal(LevelStatus);
            Constraints.YRelativeTo(LevelStatus, PopupTitleLabel,
                (p, v) => v.Bounds.Bottom + v.Height * 0.98);

            // This is the per-button width as a fraction of the background width: 0.2 on Android
            // and 0.18 on other platforms.
            var mult = Device.RuntimePlatform == Device.Android
                ? 0.2
                : 0.18;
            
            Constraints.CenterHorizontal(Buttons);
            // Children.Count is read when the constraint is evaluated, so buttons added by
            // subclasses after SetupView are counted. Example: a background 300 wide on Android
            // with two buttons gives 300*0.2*2 + 4*1 = 124; with no children the expression gives
            // -4.
            Constraints.WidthRelativeTo(Buttons, PopUpBackgroundImage,
                (p, v) => v.Width * mult * Buttons.Children.Count + Buttons.Spacing * (Buttons.Children.Count - 1));
            // The height is 20% of the background width, which equals one button's share on
            // Android, e.g. 60 for a 300-wide image.
            Constraints.HeightRelativeTo(Buttons, PopUpBackgroundImage,
                (p, v) => v.Width * 0.2);
            // The row's top sits a quarter of the image height above the image bottom.
            Constraints.YRelativeTo(Buttons, PopUpBackgroundImage,
                (p, v) => v.Bounds.Bottom - v.Height * 0.25);
        }

        #endregion

        protected BasePopUpPage() { }
    }
}
