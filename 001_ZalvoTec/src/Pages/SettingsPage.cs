/*
 * Builds the settings menu on top of the shared game-menu chrome. It adds a sound button with two
 * labels laid over it, tappable terms, privacy and remove-ads labels, a subscription notice and
 * the app version. Each override calls its base first, so the title, close button and ad exist
 * before this page uses them. Font sizes are bound either to the sound button's height or to the
 * main page's height. The labels below the button form a vertical chain, each placed from the
 * bottom of the one above. Text and commands with no Source bind against the page's autowired view
 * model.
 */
using System.Collections.Generic;
using ZalvoTec.Pages.Base;
using ZalvoTec.Resources;
using ZalvoTec.UI;
using Xamarin.Forms;
using ZalvoTec.Converters;
using ZalvoTec.Helpers;

namespace ZalvoTec.Pages
{
    public class SettingsPage: BaseGameMenuPage<ViewModels.SettingsViewModel>
    {
        private SvgButton _soundButton;
        private Label _termsOfServiceLabel;
        private Label _privacyPolicyLabel;
        private Label _rightButtonText;
        private Label _leftButtonText;
        private Label _applicationVersion;
        private Label _removeAds;
        private Label _subscriptionActiveText;

        protected override void SetupBindings()
        {
            // The base binds the title font and the close button first. The title text is then set
            // directly rather than bound.
            base.SetupBindings();
            
            TitleLabel.Text = Localization.Settings;
            // Scaled from the sound button with parameter 0.25, so the label keeps pace with the
            // button it sits on rather than with the screen.
            _leftButtonText.SetBinding(Label.FontSizeProperty, 
                new Binding
                {
                    Source = _soundButton,
                    Path = "Height",
                    Converter = new FactorValueConverter(),
                    ConverterParameter = 0.25
                });
            
            // With no Source, this resolves on the inherited BindingContext, the view model. The
            // text follows changes the view model reports for SoundState.
            _rightButtonText.SetBinding(Label.TextProperty, 
                new Binding
                {
                    Path = nameof(ViewModel.SoundState)
                });
            
            _rightButtonText.SetBinding(Label.FontSizeProperty, 
                new Binding
                {
                    Source = _soundButton,
                    Path = "Height",
                    Converter = new FactorValueConverter(),
                    ConverterParameter = 0.25
                });
            
            _termsOfServiceLabel.SetBinding(Label.FontSizeProperty,
                new Binding
                {
                    Source = Application.Current.MainPage,
                    Path = "Height",
                    Converter = new FactorValueConverter(),
                    ConverterParameter = 0.03
                });
            
            // The command is read from the view model once here, not bound, so a tap uses whatever
            // instance the property held at setup.
            _termsOfServiceLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = ViewModel.TermsOfServiceCommand
            });
            
            _privacyPolicyLabel.SetBinding(Label.FontSizeProperty,
                new Binding
                {
                    Source = Application.Current.MainPage,
                    Path = "Height",
                    Converter = new FactorValueConverter(),
                    ConverterParameter = 0.03
                });
            
            _privacyPolicyLabel.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = ViewModel.PrivacyPolicyCommand
            });
            
            _removeAds.SetBinding(Label.FontSizeProperty,
                new Binding
                {
                    Source = Application.Current.MainPage,
                    Path = "Height",
                    Converter = new FactorValueConverter(),
                    ConverterParameter = 0.03
                });
            
            _removeAds.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = ViewModel.RemoveAdsCommand
            });
            
            // Gets a smaller factor, 0.02, than the 0.03 used by the other text labels.
            _subscriptionActiveText.SetBinding(Label.FontSizeProperty,
                new Binding
                {
                    Source = Application.Current.MainPage,
                    Path = "Height",
                    Converter = new FactorValueConverter(),
                    ConverterParameter = 0.02
                });
            
            // Bound through the BindingContext, unlike the tap commands above, which are assigned
            // once.
            _soundButton.SetBinding(SvgButton.CommandProperty,
                new Binding
                {
                    Path = nameof(ViewModel.SwitchSoundCommand)
                });
        
            _applicationVersion.SetBinding(Label.TextProperty,
                new Binding
                {
                    Path = nameof(ViewModel.ApplicationVersion)
                });
            _applicationVersion.SetBinding(Label.FontSizeProperty,
                new Binding
                {
                    Source = Application.Current.MainPage,
                    Path = "Height",
                    Converter = new FactorValueConverter(),
                    ConverterParameter = 0.03
                });
        }

        protected override void SetupView(RelativeLayout rl)
        {
            base.SetupView(rl);
            
            // Order in this call sets stacking: the two text labels come after _soundButton, so
            // they draw on top of it. The base call above already added the chrome beneath all of
            // these.
            rl.Children.Add(
                _soundButton = new SvgButton
                {
                    SvgImageSource = new Dictionary<SvgButton.States, string>
                    {
                        {SvgButton.States.Default, Sources.Sound},
                        {SvgButton.States.Pressed, Sources.SoundPressed}
                    }
                },
                _leftButtonText = new Label
                {
                    Text = Localization.Sound, 
                    TextColor=Color.White,
                    FontFamily = Fonts.Coiny
                },
                _rightButtonText = new Label
                {
                    TextColor=Color.MidnightBlue,
                    FontFamily = Fonts.Coiny
                },
                _termsOfServiceLabel = new Label
                {
                    Text = Localization.TermsOfService,
                    TextColor = Color.White,
                    FontFamily = Fonts.Coiny
                },
                _privacyPolicyLabel = new Label
                {
                    Text = Localization.PrivacyPolicy,
                    TextColor = Color.White,
                    FontFamily = Fonts.Coiny
                },
                _applicationVersion = new Label
                {
                    Text = Localization.PrivacyPolicy,
                    TextColor = Color.White,
                    FontFamily = Fonts.Coiny
                },
                _removeAds = new Label
                {
                    Text = Localization.RemoveAds,
                    TextColor = Color.White,
                    FontFamily = Fonts.Coiny
                },
                _subscriptionActiveText = new Label
                {
                    Text = Localization.SubscriptionActiveText,
                    TextColor = Color.MidnightBlue,
                    FontFamily = Fonts.Coiny
                });
            // Shown only when a subscription exists at build time, the case in which the ad banner
            // is hidden.
            _subscriptionActiveText.IsVisible = BillingHelper.IsSubscriptionExist;
        }

        protected override void SetupConstraints()
        {
            base.SetupConstraints();
            
            Constraints.CenterHorizontal(_soundButton);
            // On an 800-high parent the top is 266.4. With a height of 0.1 × 800 = 80, the bottom
            // is 346.4, and the terms label builds on that.
            Constraints.YRelativeToParent(_soundButton,
                p => p.Height * 0.333);
            Constraints.WidthRelativeToParent(_soundButton, p => p.Width * 0.6);
            Constraints.HeightRelativeToParent(_soundButton, p => p.Height * 0.1);
            
            // Positions come from the button's Bounds, so both labels move with it. On a button
            // 240 wide with its left edge at 80, x is 80 + 36 = 116.
            Constraints.XRelativeTo(_leftButtonText, _soundButton,
                (p,v) => v.Bounds.Left + v.Width * 0.15);
            Constraints.YRelativeTo(_leftButtonText, _soundButton,
                (p,v) => v.Bounds.Top + v.Height * 0.35);
            
            // Measured back from the right edge: 320 − 0.26 × 240 = 257.6 for the same button.
            Constraints.XRelativeTo(_rightButtonText, _soundButton,
                (p,v) => v.Bounds.Right - v.Width * 0.26);
            Constraints.YRelativeTo(_rightButtonText, _soundButton,
                (p,v) => v.Bounds.Top + v.Height * 0.35);
            
            Constraints.CenterHorizontal(_termsOfServiceLabel);
            // Starts the chain: 346.4 + 0.06 × 800 = 394.4 on the example parent. Each following
            // label adds 0.03 × height, 24 here, below the previous label's bottom.
            Constraints.YRelativeTo(_termsOfServiceLabel, _soundButton, (p, v) =>
                v.Bounds.Bottom + p.Height * 0.06);

            Constraints.CenterHorizontal(_privacyPolicyLabel);
            Constraints.YRelativeTo(_privacyPolicyLabel, _termsOfServiceLabel,
                (p, v) => v.Bounds.Bottom + p.Height * 0.03 );
            
            Constraints.CenterHorizontal(_removeAds);
            Constraints.YRelativeTo(_removeAds, _privacyPolicyLabel,
                (p, v) => v.Bounds.Bottom + p.Height * 0.03 );
            
            Constraints.CenterHorizontal(_subscriptionActiveText);
            Constraints.YRelativeTo(_subscriptionActiveText, _removeAds,
                (p, v) => v.Bounds.Bottom + p.Height * 0.03);

            // Advertisement.IsVisible was set in the base SetupView, which ran before this method,
            // so the choice reflects the subscription state at build time.
            if (Advertisement.IsVisible)
            {
                // Puts the version's bottom edge on the ad's top, using the label's own measured
                // Height.
                Constraints.YRelativeTo(_applicationVersion, Advertisement,
                    (p, v) => v.Bounds.Top - _applicationVersion.Height);  
            }
            else
            {
                // Without the banner, y is 96% of the parent's bottom, 768 on an 800-high layout
                // at y 0.
                Constraints.YRelativeToParent(_applicationVersion,
                    p =>  p.Bounds.Bottom * 0.96);   
            }
            // Places the left edge 14% of the width in from the right: 400 − 56 = 344 for a
            // 400-wide layout at x 0.
            Constraints.XRelativeToParent(_applicationVersion,
                p =>  p.Bounds.Right - p.Width * 0.14); 
        }
    }
}
