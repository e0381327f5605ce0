/*
 * Shows a centered popup with a background image, a title, a subtitle, a send button with a
 * caption over it, and a "no thanks" link. SetupView creates every child and assigns the fields,
 * so it must run before SetupBindings and SetupConstraints, which read those fields. Font sizes
 * are bound to the heights of the background image or the send button, so the text scales with the
 * popup. Sending clears the ShowRate setting, closes the popup and opens the platform's store
 * listing, while the back link only closes it.
 */
using ZalvoTec.Converters;
using ZalvoTec.Helpers;
using ZalvoTec.Pages.Base;
using ZalvoTec.Resources;
using ZalvoTec.UI;
using Prism.Commands;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Device = Xamarin.Forms.Device;

namespace ZalvoTec.Pages
{
    public class FeedbackPage : BaseConstrainedPopupPage<ViewModels.PopUpViewModel>
    {
        private Image _backgroundImage;
        private Label _title;
        private Label _underTitle;
        private Label _back;
        private Label _submit;
        private SvgButton _send;
        private TapGestureRecognizer _submitGestureRecognizer;
        private TapGestureRecognizer _backGestureRecognizer;

        protected override void SetupBindings()
        {
            // The title and the back link use the same factor on the same source, so they stay the
            // same size.
            _title.SetBinding(Label.FontSizeProperty, new Binding { Source = _backgroundImage, Path = "Height", Converter = new FactorValueConverter(), ConverterParameter = 0.06 });
            _underTitle.SetBinding(Label.FontSizeProperty, new Binding { Source = _backgroundImage, Path = "Height", Converter = new FactorValueConverter(), ConverterParameter = 0.04 });
            _back.SetBinding(Label.FontSizeProperty, new Binding { Source = _backgroundImage, Path = "Height", Converter = new FactorValueConverter(), ConverterParameter = 0.06 });
            // The caption is sized from the send button rather than the background, so it tracks
            // the button it sits on.
            _submit.SetBinding(Label.FontSizeProperty, new Binding { Source = _send, Path = "Height", Converter = new FactorValueConverter(), ConverterParameter = 0.3 });

        }
        protected override void SetupView(RelativeLayout rl)
        {
            // Tapping the back label pops the top popup with animation and changes no settings.
            _backGestureRecognizer = new TapGestureRecognizer() { Command = new DelegateCommand(async () => await PopupNavigation.Instance.PopAsync(true)) };
            // Children are added in this order, so later ones such as the caption are drawn over
            // the button.
            rl.Children.Add(_backgroundImage = new Image { Source = SvgImageSource.FromPath(Sources.FeedbackBackground) },
                _title = new Label { LineHeight = 0.52, LineBreakMode = LineBreakMode.CharacterWrap, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = Localization.FeedbackTitle.ToUpper(), TextColor = Colors.LevelCongratsColor, FontFamily = Fonts.Coiny },
                _underTitle = new Label { LineBreakMode = LineBreakMode.CharacterWrap, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, Text = Localization.FeedbackUnderTitle, FontFamily = Fonts.Coiny, TextColor = Colors.LastLevelTitleColor, Opacity = 0.5, LineHeight = 0.7 },
                _send = new SvgButton
                {
                    Command = new DelegateCommand(async () =>
                    {
                        // The setting is cleared before the popup is popped, so it is already
                        // saved when the store listing opens.
                        Settings.ShowRate = false;
                        await PopupNavigation.Instance.PopAsync(true);
                        // Any platform other than Android falls through to the iOS identifier.
                        var appId = Device.RuntimePlatform == Device.Android ? "YOUR_ANDROID_APP_ID" : "YOUR_IOS_APP_ID";
                        Plugin.StoreReview.CrossStoreReview.Current.OpenStoreListing(appId);
                    }),
                    SvgImageSource = new Dictionary<SvgButton.States, string>
                    {
                        { SvgButton.States.Default, Sources.SendButton },
                        { SvgButton.States.Pressed, Sources.SendButton }
                    }
                },
                _submit = new Label { InputTransparent=true, Text = Localization.Submit, FontFamily = Fonts.Coiny, TextColor = Colors.White },
                _back = new Label { Text = Localization.NoThanks, FontFamily = Fonts.Coiny, TextColor = Colors.White, GestureRecognizers = { _backGestureRecognizer } }
            );
        }

        protected override void SetupConstraints()
        {
            // For a 400 by 800 parent, the background becomes 360 wide and 480 tall, centered on
            // both axes.
            _backgroundImage.HeightRelativeToParent(p => p.Height * 0.6);
            _backgroundImage.WidthRelativeToParent(p => p.Width * 0.9);
            _backgroundImage.CenterHorizontal();
            _backgroundImage.CenterVertical();

            // With a 480-tall background, the title starts 48 below its top.
            _title.YAfterSized(Constraint.RelativeToView(_backgroundImage, (p, v) => v.Bounds.Top + v.Height * 0.1));
            _title.WidthRelativeTo(_backgroundImage, (p, v) => v.Width * 0.7);
            _title.HeightRelativeTo(_backgroundImage, (p, v) => v.Height * 0.3);
            _title.CenterHorizontal();

            // The subtitle starts 40% of the title's height above the title's bottom, so the two
            // boxes overlap; with a 144-tall title, the overlap is 57.6.
            _underTitle.YAfterSized(Constraint.RelativeToView(_title, (p,v)=> v.Bounds.Bottom - v.Height*0.4));
            _underTitle.WidthRelativeTo(_backgroundImage, (p, v) => v.Width * 0.8);
            _underTitle.HeightRelativeTo(_backgroundImage, (p, v) => v.Height * 0.3);
            _underTitle.CenterHorizontal();
            _send.WidthRelativeTo(_backgroundImage, (p, v) => v.Width * 0.62);
            _send.HeightRelativeTo(_backgroundImage, (p, v) => v.Height * 0.16);
            // The send button sits right under the subtitle's bottom edge with no gap.
            _send.YRelativeTo(_underTitle, (p, v) => v.Bounds.Bottom);
            _send.CenterHorizontal();
            _submit.CenterHorizontal();
            // The caption's top sits 36% of the way down the button, which roughly centers it
            // vertically.
            _submit.YRelativeTo(_send, (p, v) => v.Bounds.Top + v.Height * 0.36);


            // The back link sits below the button, with a gap of 30% of the button's height.
            _back.YRelativeTo(_send, (p, v) => v.Bounds.Bottom + v.Height * 0.3);
            _back.CenterHorizontal();
        }
    }

}
