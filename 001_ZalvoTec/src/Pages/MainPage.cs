/*
 * Builds a main screen from a RelativeLayout: SetupView creates three icon buttons along the top,
 * a title, hamster and podium artwork, two level labels and a start button; SetupConstraints
 * positions them; and SetupBindings connects the buttons and the level number to the view model.
 * The three methods share the control fields, so SetupView must run before the other two or those
 * fields are still null. Most sizes come from the layout width, and the lower elements chain down
 * from the title's bounds. Each time the page appears, it awaits
 * BillingHelper.CheckIfItemPurchased.
 */
using ZalvoTec.Pages.Base;
using Prism.Navigation;
using Prism.Unity;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZalvoTec.ViewModels;
using ZalvoTec.Resources;
using ZalvoTec.UI;
using ZalvoTec.Converters;
using ZalvoTec.Helpers;

namespace ZalvoTec.Pages
{
    public class MainPage : BaseConstrainedContentPage<MainPageViewModel>
    {
        SvgButton _levels, _help, _settings;
        Image _title, _hamster, _podium;
        Label _level, _levelText;
        SvgButton _start;

        /// <summary>
        /// Command and Level bindings set only a Path and no Source, so they resolve against the
        /// page's inherited BindingContext. nameof only checks the member names at compile time.
        /// </summary>
        protected override void SetupBindings()
        {
            _levels.SetBinding(SvgButton.CommandProperty, new Binding { Path = nameof(ViewModel.LevelsCommand) });
            _help.SetBinding(SvgButton.CommandProperty, new Binding { Path = nameof(ViewModel.HelpCommand) });
            _settings.SetBinding(SvgButton.CommandProperty, new Binding { Path = nameof(ViewModel.SettingsCommand) });

            _level.SetBinding(Label.TextProperty, new Binding { Path = nameof(ViewModel.Level) });
            // nameof(Height) yields just the string "Height". Because Source is _podium, that path
            // is read on the podium. The level number's font size follows the podium's height
            // through FactorValueConverter with parameter 0.3, and the caption's size follows the
            // podium's width with parameter 0.12.
            _level.SetBinding(Label.FontSizeProperty, new Binding { Source = _podium, Path = nameof(Height), Converter = new FactorValueConverter(), ConverterParameter = 0.3 });
            _levelText.SetBinding(Label.FontSizeProperty, new Binding { Source = _podium, Path = nameof(Width), Converter = new FactorValueConverter(), ConverterParameter = 0.12 });

            _start.SetBinding(SvgButton.CommandProperty, new Binding { Path = nameof(ViewModel.StartCommand) });
        }

        protected override void SetupView(RelativeLayout rl)
        {
            // This reads ViewModel directly, so the view model must already exist when SetupView
            // runs.
            CustomBackgroundImage.Source = SvgImageSource.FromPath(ViewModel.BackgroundImage);

            rl.Children.Add(
              _levels = new SvgButton
              {
                  SvgImageSource = new Dictionary<SvgButton.States, string>
                  {
                      [SvgButton.States.Default] = Sources.LevelsList,
                      [SvgButton.States.Pressed] = Sources.LevelsListPressed
                  },
              },
              _help = new SvgButton
              {
                  SvgImageSource = new Dictionary<SvgButton.States, string>
                  {
                      [SvgButton.States.Default] = Sources.Help,
                      [SvgButton.States.Pressed] = Sources.HelpPressed
                  },
              },
              _settings = new SvgButton
              {
                  SvgImageSource = new Dictionary<SvgButton.States, string>
                  {
                      [SvgButton.States.Default] = Sources.Settings,
                      [SvgButton.States.Pressed] = Sources.SettingsPressed
                  },
              },
              _title = new Image { Source = SvgImageSource.FromPath(Sources.MainPageTitle) },
              _hamster = new Image { Source = SvgImageSource.FromPath(Sources.Hamster) },
              _podium = new Image { Source = SvgImageSource.FromPath(Sources.Podium) },
              _level = new Label { TextColor = Colors.White, FontFamily = Fonts.Coiny, HorizontalTextAlignment = TextAlignment.Center },
              _levelText = new Label { Text = Localization.Level.ToUpper(), TextColor = Colors.White, FontFamily = Fonts.Coiny },
              _start = new SvgButton
              {
                  SvgImageSource = new Dictionary<SvgButton.States, string>
                  {
                      [SvgButton.States.Default] = Sources.Play,
                      [SvgButton.States.Pressed] = Sources.PlayPressed
                  },
              }
              );

            // The podium is placed to overlap the bottom 15% of the hamster. Raising the hamster
            // keeps it drawn above the podium instead of hidden behind it.
            rl.RaiseChild(_hamster);
        }

        protected override void SetupConstraints()
        {
            // The top row uses fractions of the width for both axes, so the icons stay square. For
            // a 400-wide layout, each icon is 66 across at y = 20 + SafeArea.Top. The icons sit at
            // x = 20, 228 and 314, and the last one ends at 380, which leaves the same 20 margin
            // on the right.
            _levels
              .XRelativeToParent((p) => p.Width * 0.05)
              .YRelativeToParent((p) => p.Width * 0.05 + SafeArea.Top)
              .WidthRelativeToParent((p) => p.Width * 0.165)
              .HeightRelativeToParent((p) => p.Width * 0.165);


            _help
              .XRelativeToParent((p) => p.Width * 0.57)
              .YRelativeToParent((p) => p.Width * 0.05 + SafeArea.Top)
              .WidthRelativeToParent((p) => p.Width * 0.165)
              .HeightRelativeToParent((p) => p.Width * 0.165);

            _settings
              .XRelativeToParent((p) => p.Width * 0.785)
              .YRelativeToParent((p) => p.Width * 0.05 + SafeArea.Top)
              .WidthRelativeToParent((p) => p.Width * 0.165)
              .HeightRelativeToParent((p) => p.Width * 0.165);

            // The title gets no height constraint, so its height comes from the image. Its bottom
            // edge is the anchor for the hamster below.
            _title
              .CenterHorizontal()
              .YRelativeToParent((p) => p.Width * 0.28 + SafeArea.Top)
              .WidthRelativeToParent((p) => p.Width * 0.9);

            // The hamster takes 42% of the space left under the title. For example, with an
            // 800-tall layout and the title bottom at 200, it is (800 - 200) * 0.42 = 252 tall,
            // starting at y = 200.
            _hamster
              .WidthRelativeToParent((p) => p.Width)
              .HeightRelativeTo(_title, (p, v) => (p.Height - v.Bounds.Bottom) * 0.42)
              .YRelativeTo(_title, (p, v) => v.Bounds.Bottom);

            // The podium starts 15% of the hamster's height above the hamster's bottom and runs to
            // the layout's bottom. With the hamster bottom at 452 and height 252, y = 414.2 and
            // height = 800 - 452 + 37.8 = 385.8, so it ends at 800.
            _podium
              .CenterHorizontal()
              .YRelativeTo(_hamster, (p, v) => v.Bounds.Bottom - v.Height * 0.15)
              .HeightRelativeTo(_hamster, (p, v) => p.Height - v.Bounds.Bottom + v.Height * 0.15);

            // The label takes the podium's x and width, so its centered text lines up over the
            // podium. Its top sits 15% of the podium's height below the podium's top.
            _level
              .XRelativeTo(_podium, (p, v) => v.Bounds.X)
              .YRelativeTo(_podium, (p, v) => v.Bounds.Top + v.Height * 0.15)
              .WidthRelativeTo(_podium, (p, v) => v.Width);

            // The caption has no width constraint, so CenterHorizontal centers it on its own
            // measured width, directly under the number.
            _levelText
              .CenterHorizontal()
              .YRelativeTo(_level, (p, v) => v.Bounds.Bottom);

            // These lambdas use only the layout argument. For a 400 × 800 layout at the origin,
            // the button is 100 square at x = 0 + 200 - 50 = 150, centered, and at y = 800 - 144 =
            // 656.
            _start
              .XRelativeTo(_podium, (p, v) => p.Bounds.Left + p.Width * 0.5 - p.Width * 0.125)
              .YRelativeTo(_levelText, (p, v) => p.Bounds.Bottom - p.Height * 0.18)
              .WidthRelativeTo(_podium, (p, v) => p.Width * 0.25)
              .HeightRelativeTo(_podium, (p, v) => p.Width * 0.25);


        }

        /// <summary>
        /// Because this is async void, the caller does not wait for the purchase check: the page
        /// finishes appearing, and the check completes later. base.OnAppearing runs first.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await BillingHelper.CheckIfItemPurchased();
        }
    }
}
