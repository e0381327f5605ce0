/*
 * Lists the levels in a vertically scrolling two-column grid under the menu title. The
 * collection's items come from the Levels property of the binding context. Each item is drawn by a
 * template that binds by name to that item's Background, SelectLevelCommand, Number, Time and
 * Opened values. SetupConstraints fits the grid between the title and the bottom safe area plus ad
 * space, and Destroy detaches the items and the template.
 */
using ZalvoTec.Converters;
using ZalvoTec.Helpers;
using ZalvoTec.Pages.Base;
using ZalvoTec.UI;
using ZalvoTec.ViewModels;
using Xamarin.Forms;

namespace ZalvoTec.Pages
{
    public class LevelListPage : BaseGameMenuPage<LevelListViewModel>
    {
        #region UI objects

        private CollectionView _levelsCollection;
   
        #endregion
        
        #region Setup

        protected override void SetupBindings()
        {
            base.SetupBindings();
            TitleLabel.Text = ZalvoTec.Resources.Localization.Levels;
            // No Source is given, so the path resolves against the page's BindingContext, which
            // has to expose Levels.
            _levelsCollection.SetBinding(ItemsView.ItemsSourceProperty, new Binding 
                {Path = nameof(LevelListViewModel.Levels)});
        }
        
        protected override void SetupView(RelativeLayout rl)
        {
            base.SetupView(rl);
            rl.Children.Add(new View[]
            {
                _levelsCollection = new CollectionView
                {
                    ItemsLayout = new GridItemsLayout(2, ItemsLayoutOrientation.Vertical),
                    ItemTemplate = new DataTemplate(() =>
                    {
                        // The cell size is read from the main page width each time the template
                        // builds an item, so built items do not follow later width changes. A
                        // width of 400 gives a 104 square.
                        var content = new RelativeLayout
                        {
                            WidthRequest = Application.Current.MainPage.Width * 0.26,
                            HeightRequest = Application.Current.MainPage.Width * 0.26,
                            HorizontalOptions = LayoutOptions.Center
                        };
                        
                        var levelButton = new SvgButton();
                        // These string paths resolve against each level item, so every cell
                        // carries its own select command and background image source.
                        levelButton.SetBinding(SvgButton.SvgImageSourceProperty, "Background");
                        levelButton.SetBinding(SvgButton.CommandProperty, "SelectLevelCommand");
                        
                        var numberLabel = new Label
                        {
                            FontFamily = Fonts.Coiny,
                            TextColor = Colors.White,
                            InputTransparent = true,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        numberLabel.SetBinding(Label.TextProperty, "Number");
                        // The number and time are hidden while the item's Opened is false, leaving
                        // only the button's background.
                        numberLabel.SetBinding(VisualElement.IsVisibleProperty, "Opened");
                    
                        // The number's font follows the button height with factor 0.4, and the
                        // time's font with 0.2.
                        numberLabel.SetBinding(Label.FontSizeProperty, new Binding()
                        {
                            Source = levelButton,
                            Path = "Height",
                            Converter = new FactorValueConverter(),
                            ConverterParameter = 0.4
                        });
                        
                        var timeLabel = new Label
                        {
                            FontFamily = Fonts.Coiny,
                            TextColor = Colors.White,
                            InputTransparent = true,
                            HorizontalTextAlignment = TextAlignment.Center
                        };
                        timeLabel.SetBinding(Label.TextProperty, "Time");
                        timeLabel.SetBinding(VisualElement.IsVisibleProperty, "Opened");
                        timeLabel.SetBinding(Label.FontSizeProperty, new Binding()
                        {
                            Source = levelButton,
                            Path = "Height",
                            Converter = new FactorValueConverter(),
                            ConverterParameter = 0.2
                        });
                        
                        // The button goes in first so the labels are drawn over it; both labels
                        // ignore input, so taps reach the button.
                        content.Children.Add(new View[] {levelButton, numberLabel, timeLabel});
                        
                        // Width and height both come from the parent height, which makes the
                        // button square.
                        levelButton.WidthRelativeToParent(p => p.Height);
                        levelButton.HeightRelativeToParent(p => p.Height);
                        // The label's center is raised above the button's center by 15% of the
                        // label height. With a button spanning 0 to 100 and a label 40 high, the
                        // label's top is 50 - 20 - 6 = 24.
                        numberLabel.YRelativeTo(levelButton, (p, v) =>
                            v.Bounds.Top + v.Height / 2 - numberLabel.Height / 2 - numberLabel.Height * 0.15);
                        numberLabel.WidthRelativeTo(levelButton, (p, v) => v.Width);
                        // The time label starts 6% of the button height above the number label's
                        // bottom, so the two overlap slightly.
                        timeLabel.YRelativeTo(numberLabel, (p, v) => v.Bounds.Bottom - levelButton.Height * 0.06);
                        timeLabel.WidthRelativeTo(levelButton, (p, v) => v.Width);

                        // Padding is 5% of the page width on each side, so at width 400 each cell
                        // takes 104 plus 40 of padding.
                        return new Frame
                        {
                            Content = content,
                            BackgroundColor = Color.Transparent,
                            Padding = Application.Current.MainPage.Width * 0.05
                        };
                    }),
                    VerticalScrollBarVisibility = ScrollBarVisibility.Never
                }
            });
        }
        
        protected override void SetupConstraints()
        {
            base.SetupConstraints();
            // The grid's top is 4% of the page height below the title. Its height subtracts that
            // gap, the bottom safe area and AdFrameSize, so the grid ends at the page height minus
            // the last two. A page of 800 with a title bottom of 100, a safe area of 0 and an ad
            // size of 50 gives a top of 132 and a height of 618.
            _levelsCollection.YRelativeTo(TitleLabel, (p, v) => v.Bounds.Bottom + p.Height * 0.04);
            _levelsCollection.HeightRelativeTo(TitleLabel,
                (p, v) => p.Height - v.Bounds.Bottom - p.Height * 0.04 - SafeArea.Bottom - AdFrameSize);
        }
        
        #endregion
        
        #region Destroy
        
        public override void Destroy()
        {
            base.Destroy();
            _levelsCollection.ItemsSource = null; //random crush with CollectionView on iOS
            // Clearing the template as well drops the item factory, so the collection shows
            // nothing after this call.
            _levelsCollection.ItemTemplate = null;
        }
        
        #endregion
    }
}
