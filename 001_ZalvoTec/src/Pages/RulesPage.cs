/*
 * Builds a rules screen that shows one rule image at a time in a carousel and puts a hint panel, a
 * separator line, a bottom caption and previous/next arrow buttons over a background image.
 * SetupView creates the views and subscribes to the view model, SetupBindings connects their text,
 * visibility and commands to view-model properties, and SetupConstraints places them relative to
 * the parent and to the background. When the view model reports a new CurrentRule, the carousel
 * scrolls to it. Destroy unsubscribes and detaches the carousel's images and source.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZalvoTec.Converters;
using ZalvoTec.Helpers;
using ZalvoTec.Pages.Base;
using ZalvoTec.Resources;
using ZalvoTec.UI;
using ZalvoTec.ViewModels;
using Xamarin.Forms;

namespace ZalvoTec.Pages
{
    public class RulesPage : BaseGameMenuPage<RulesViewModel>
    {
        /// <summary>
        /// Swiping is turned off, so this carousel moves only when CurrentRule changes and
        /// ViewModelOnPropertyChanged scrolls it.
        /// </summary>
        CarouselView _rules;
        /// <summary>
        /// Acts as the anchor for the hint, line, caption and arrows: their positions and sizes are
        /// all derived from its bounds.
        /// </summary>
        Image _rulesBackground;
        SvgButton _previousPage;
        SvgButton _nextPage;
        Label _hintText;
        Label _bottomPageText;
        Image _lineImage;
        
        protected override void SetupBindings()
        {
            base.SetupBindings();
            TitleLabel.Text = Localization.Rules;

            // Bindings without a Source resolve against the page's binding context, so the arrow
            // commands and their visibility follow the view model's properties.
            _nextPage.SetBinding(SvgButton.CommandProperty, new Binding
            {
                Path = nameof(ViewModel.NextCommand),
            });
            _nextPage.SetBinding(VisualElement.IsVisibleProperty, new Binding
            {
                Path = nameof(ViewModel.IsNextPageButtonVisible),
            });
            _previousPage.SetBinding(VisualElement.IsVisibleProperty, new Binding
            {
                Path = nameof(ViewModel.IsPreviousPageButtonVisible),
            });
            
            _previousPage.SetBinding(SvgButton.CommandProperty, new Binding
            {
                Path = nameof(ViewModel.PrevCommand),
            });
            _hintText.SetBinding(Label.TextProperty, new Binding
            {
                Path = nameof(ViewModel.HintText),
            });
            // Because the source is the background's Height, the hint's font size is recomputed
            // through the converter, with 0.08 as its parameter, whenever the background is
            // resized.
            _hintText.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = _rulesBackground,
                Path = nameof(_rulesBackground.Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.08,
            });
            _bottomPageText.SetBinding(Label.TextProperty, new Binding
            {
                Path = nameof(ViewModel.BottomText),
            });
            // Same scheme as the hint text, but with 0.1 as the parameter, so the caption follows
            // the background height on a different factor.
            _bottomPageText.SetBinding(Label.FontSizeProperty, new Binding
            {
                Source = _rulesBackground,
                Path = nameof(_rulesBackground.Height),
                Converter = new FactorValueConverter(),
                ConverterParameter = 0.1,
            });
        }

        protected override void SetupView(RelativeLayout rl)
        {
            base.SetupView(rl);
            
            Constraints.Add(rl.Children, new View[]
            {
                _rules = new CarouselView()
                {
                    ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal),
                    ItemsSource = ViewModel.Rules,
                    HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                    IsSwipeEnabled = false,
                    ItemTemplate = new DataTemplate((() =>
                    {
                        // Each rule is shown as a square whose side is 60% of the main page
                        // height, read when the template builds the item.
                        var image = new Image
                        {
                            HeightRequest = Application.Current.MainPage.Height * 0.6,
                            WidthRequest = Application.Current.MainPage.Height * 0.6
                        };
                        // The "." path binds the image source to the item itself, so each entry in
                        // ViewModel.Rules must be usable as an image source.
                        image.SetBinding(Image.SourceProperty, ".");
                        return image;
                    }))
                },
                _rulesBackground = new Image {
                    Source = SvgImageSource.FromPath(Sources.RulesBackground),
                },
                _hintText = new Label
                {
                    TextColor = Color.White,
                    FontFamily = Fonts.Coiny,
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    
                },
                _lineImage = new Image
                {
                    Source = SvgImageSource.FromPath(Sources.RulesLineSeparator),
                },
                _bottomPageText = new Label
                {
                    TextColor = Color.White,
                    FontFamily = Fonts.Coiny,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                },
                _previousPage = new SvgButton
                {SvgImageSource = new Dictionary<SvgButton.States, string>
                    {
                        { SvgButton.States.Default, Sources.LeftArrow },
                        { SvgButton.States.Pressed, Sources.LeftArrowPressed },
                    }
                },
                _nextPage = new SvgButton
                {SvgImageSource = new Dictionary<SvgButton.States, string>
                    {
                        { SvgButton.States.Default, Sources.RightArrow },
                        { SvgButton.States.Pressed, Sources.RightArrowPressed },
                    }
                }
            });

            // This handler keeps the carousel in step with CurrentRule; Destroy removes it again.
            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;
            // Hides the inherited advertisement view on this page.
            Advertisement.IsVisible = false;
        }

        void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only CurrentRule changes are handled; every other property change is ignored
                // here.
                case nameof(ViewModel.CurrentRule):
                    _rules.ScrollTo(ViewModel.CurrentRule);
                    break;
            }
        }

        protected override void SetupConstraints()
        {
            base.SetupConstraints();

            // Puts the carousel's vertical middle at 40% of the parent's height: with a parent
            // 1000 high and a carousel 600 high, y = 400 - 300 = 100.
            Constraints.YAfterSized(_rules,
                Constraint.RelativeToParent(p =>
                    p.Height * 0.4 - _rules.Height * 0.5));
            Constraints.HeightRelativeToParent(_rules, p => p.Height * 0.6);
            Constraints.CenterHorizontal(_rulesBackground);
            // Puts the background's bottom edge on the parent's bottom edge.
            Constraints.YAfterSized(_rulesBackground,
                Constraint.RelativeToParent(p => p.Bounds.Bottom - _rulesBackground.Height));
            Constraints.WidthRelativeToParent(_rulesBackground, p => p.Width * 0.9);

            // Centres the hint on the point a quarter of the way down the background: with its top
            // at 700 and height 300, the hint's middle sits at 775.
            Constraints.YAfterSized(_hintText,
                Constraint.RelativeToView(_rulesBackground, 
                    (p,v) => v.Bounds.Top + v.Bounds.Height * 0.25 - _hintText.Height * 0.5));
            Constraints.WidthRelativeTo(_hintText, _rulesBackground, (p, v) => v.Width * 0.75);
            Constraints.HeightRelativeTo(_hintText, _rulesBackground, (p, v) => v.Height * 0.5);
            Constraints.CenterHorizontal(_hintText);

            Constraints.CenterHorizontal(_lineImage);
            // The separator line starts at the background's vertical centre, and the caption and
            // both arrows are then placed starting at the line's bottom.
            Constraints.YRelativeTo(_lineImage, _rulesBackground, (p, v) => v.Bounds.Center.Y);
            Constraints.WidthRelativeTo(_lineImage, _rulesBackground, (p, v) => v.Width * 0.75);
            
            Constraints.YRelativeTo(_bottomPageText, _lineImage, (p, v) => v.Bounds.Bottom);
            Constraints.WidthRelativeTo(_bottomPageText, _rulesBackground, (p, v) => v.Width * 0.75);
            Constraints.HeightRelativeTo(_bottomPageText, _rulesBackground, (p, v) => v.Height * 0.5);
            Constraints.CenterHorizontal(_bottomPageText);

            // Gives the next arrow a width of a quarter of the background's width and pulls it in
            // from the right edge, so its right side ends 1% of that width inside the background.
            Constraints.XRelativeTo(_nextPage, _rulesBackground, (p, v) => v.Bounds.Right - v.Bounds.Width * 0.01 - _rulesBackground.Width * 0.25);
            Constraints.YRelativeTo(_nextPage,  _lineImage, (p, v) => v.Bounds.Bottom);
            Constraints.WidthRelativeTo(_nextPage,  _rulesBackground, (p, v) => v.Width * 0.25);
            // Height is taken from the background's width rather than its height, which keeps the
            // arrow square; the previous arrow does the same.
            Constraints.HeightRelativeTo(_nextPage, _rulesBackground, (p, v) => v.Width * 0.25);
            
            // Mirrors the next arrow: the left side starts 1% of the background's width inside its
            // left edge.
            Constraints.XRelativeTo(_previousPage, _rulesBackground, (p, v) => v.Bounds.Left + v.Bounds.Width * 0.01);
            Constraints.YRelativeTo(_previousPage, _lineImage, (p, v) => v.Bounds.Bottom);
            Constraints.WidthRelativeTo(_previousPage,  _rulesBackground, (p, v) => v.Width * 0.25);
            Constraints.HeightRelativeTo(_previousPage,  _rulesBackground, (p, v) => v.Width * 0.25);
        }

        public override void Destroy()
        {
            // Unsubscribing first stops CurrentRule changes from calling ScrollTo on a carousel
            // that is being torn down.
            ViewModel.PropertyChanged -= ViewModelOnPropertyChanged;
            base.Destroy();
            // ToList takes a snapshot, so removing views from VisibleViews inside the loop does
            // not change the sequence being walked.
            _rules.VisibleViews.OfType<Image>().ToList().ForEach(i =>
            {
                i.RemoveBinding(Image.SourceProperty);
                _rules.VisibleViews.Remove(i);
            });
            // Clearing the source last drops the carousel's reference to the view model's rule
            // list after its images are detached.
            _rules.ItemsSource = null;
        }
    }
}
