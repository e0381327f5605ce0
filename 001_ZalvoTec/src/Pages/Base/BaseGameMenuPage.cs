/*
 * Supplies the shared chrome of game menu pages: a title label, a close button wired to the view
 * model's BackCommand, and a banner ad at the bottom. The SetupView override adds these over the
 * background image. SetupConstraints places them from the page size and safe-area insets.
 * SetupBindings runs after both, sizes the title from the main page's height and sets up the close
 * button.
 */
using ZalvoTec.UI;
using System.Collections.Generic;
using ZalvoTec.Resources;
using ZalvoTec.ViewModels.Base;
using Xamarin.Forms;
using System;
using ZalvoTec.Converters;
using ZalvoTec.Helpers;

namespace ZalvoTec.Pages.Base
{
    public abstract class BaseGameMenuPage<T>: BaseConstrainedContentPage<T> where T: BaseGameMenuViewModel
    {
        private Label _titleLabel;
        private SvgButton _closeButton;
        private AdView _advertisement;

        protected Label TitleLabel
        {
            get => _titleLabel;
            private set
            {
                if (Equals(_titleLabel, value)) return;
                _titleLabel = value;
                OnPropertyChanged();
            }
        }
        protected SvgButton CloseButton
        {
            get => _closeButton;
            private set
            {
                if (Equals(_closeButton, value)) return;
                _closeButton = value;
                OnPropertyChanged();
            }
        }
        protected AdView Advertisement
        {
            get => _advertisement;
            private set
            {
                if (Equals(_advertisement, value)) return;
                _advertisement = value;
                OnPropertyChanged();
            }
        }

        protected override void SetupBindings()
        {
            // Source is the main page as it is when the binding is made, so the title font follows
            // that page's Height through FactorValueConverter with 0.05, not this page's own size.
            TitleLabel.SetBinding(Label.FontSizeProperty,
                new Binding
                {
                    Source = Application.Current.MainPage,
                    Path = nameof(Application.Current.MainPage.Height),
                    Converter = new FactorValueConverter(),
                    ConverterParameter = 0.05
                });
            
            CloseButton.SvgImageSource = new Dictionary<SvgButton.States, string>
            {
                {SvgButton.States.Default, ViewModel.CloseButtonImage},
            };
            
            CloseButton.SetBinding(SvgButton.CommandProperty, new Binding
            {
                Source = ViewModel,
                Path = nameof(ViewModel.BackCommand)
            });
        }

        protected override void SetupView(RelativeLayout rl)
        {
            rl.Children.Add(
                TitleLabel = new Label
                {
                    TextColor = Color.White,
                    FontFamily = Fonts.Coiny
                },
                CloseButton = new SvgButton(),
                Advertisement = new AdView()
            );
         
            // Checked once here while the view is built, so the banner is hidden for subscribers.
            Advertisement.IsVisible = !BillingHelper.IsSubscriptionExist;
        }

        protected override void SetupConstraints()
        {
            Constraints.CenterHorizontal(TitleLabel);
            // Example: a parent height of 800 and a top inset of 44 put the title at 24 + 44 = 68.
            // The close button uses the same offset.
            Constraints.YRelativeToParent(TitleLabel, p => p.Height * 0.03 + SafeArea.Top);
        
            Constraints.XRelativeToParent(CloseButton, p => p.Width * 0.84);
            Constraints.YRelativeToParent(CloseButton,p => p.Height * 0.03 + SafeArea.Top);
            Constraints.WidthRelativeToParent(CloseButton, p => p.Width * 0.1);
            // Height also uses p.Width, which keeps the button square. On a 400-wide parent it is
            // 40 by 40 at x 336.
            Constraints.HeightRelativeToParent(CloseButton, p => p.Width * 0.1);

            Constraints.WidthRelativeToParent(Advertisement, p => p.Width);
            Constraints.HeightRelativeToParent(Advertisement, _ => AdFrameSize);
            // Sits the banner just above the bottom inset. With a bottom of 800, an inset of 34
            // and an AdFrameSize of 50, y is 716 and the banner ends at 766.
            Constraints.YRelativeToParent(Advertisement, p => p.Bounds.Bottom - SafeArea.Bottom - AdFrameSize);
        }
    }
}
