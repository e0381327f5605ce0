// Stand-in for the screen of the Xamarin.Forms Android platform: it lays out the page on top and
// the popups above it as renderers would, delivers taps, pans and the back key, and paints the
// Skia views and images into a picture. Everything here runs on the main thread.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;

namespace Xamarin.Forms.Headless
{
    public static class HeadlessScreen
    {
        private static readonly List<Page> Shown = new List<Page>();
        private static readonly Dictionary<ItemsView, List<View>> Items = new Dictionary<ItemsView, List<View>>();
        private static Application _application;
        private static bool _layoutQueued;

        /// <summary>
        /// Renderers of the app's own views: each paints its view onto a surface of the view's
        /// size in pixels, as the platform's renderer would.
        /// </summary>
        public static Dictionary<Type, Action<View, SKSurface, SKImageInfo>> Renderers { get; } =
            new Dictionary<Type, Action<View, SKSurface, SKImageInfo>>();

        /// <summary>The picture an image source shows, in device-independent units; null if none.</summary>
        public static Func<ImageSource, SKPicture> ImagePicture { get; set; }

        /// <summary>What the tree says of an element of the app's own, or null.</summary>
        public static Func<Element, string> DescribeView { get; set; } = element => null;

        /// <summary>How an image source is named in the tree.</summary>
        public static Func<ImageSource, string> DescribeImage { get; set; } = source => source?.GetType().Name;

        public static double Density => DeviceDisplay.MainDisplayInfo.Density;

        /// <summary>The screen in device-independent units.</summary>
        public static Size Size => new Size(DeviceDisplay.MainDisplayInfo.Width / Density, DeviceDisplay.MainDisplayInfo.Height / Density);

        /// <summary>The page on top and the popups above it, the top one last.</summary>
        public static IReadOnlyList<Page> Layers
        {
            get
            {
                var main = _application?.MainPage;
                var layers = new List<Page>();
                if (main != null)
                    layers.Add(main.Navigation.ModalStack.LastOrDefault() ?? main);
                layers.AddRange(PopupNavigation.Instance.PopupStack);
                return layers;
            }
        }

        /// <summary>Shows the application's pages from now on; call on the main thread.</summary>
        public static void Attach(Application application)
        {
            _application = application;
            application.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Refresh();
            };
            application.ModalPushed += (s, e) => Refresh();
            application.ModalPopped += (s, e) => Refresh();
            PopupNavigation.Instance.Pushed += (s, e) => Refresh();
            PopupNavigation.Instance.Popped += (s, e) => Refresh();
            Refresh();
        }

        /// <summary>
        /// Pages that left the screen disappear; pages that came on it join the platform, are laid
        /// out at the screen's size and appear.
        /// </summary>
        public static void Refresh()
        {
            var layers = Layers;
            foreach (var page in Shown.Except(layers).ToList())
            {
                Shown.Remove(page);
                page.MeasureInvalidated -= OnMeasureInvalidated;
                page.SendDisappearing();
            }

            foreach (var page in layers.Except(Shown).ToList())
            {
                Shown.Add(page);
                Enable(page);
                page.DescendantAdded += (s, e) => Enable(e.Element);
                page.MeasureInvalidated += OnMeasureInvalidated;
                page.Layout(new Rectangle(Point.Zero, Size));
                page.SendAppearing();
            }
        }

        /// <summary>Marks the element and what it holds as shown by a renderer.</summary>
        private static void Enable(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            if (element is ItemsView itemsView && !Items.ContainsKey(itemsView))
                Watch(itemsView);
            foreach (var child in element.LogicalChildren)
                Enable(child);
        }

        private static void OnMeasureInvalidated(object sender, EventArgs e)
        {
            if (_layoutQueued)
                return;
            _layoutQueued = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                _layoutQueued = false;
                foreach (var page in Shown)
                    page.ForceLayout();
            });
        }

        #region Items of collection and carousel views

        private static void Watch(ItemsView itemsView)
        {
            Items[itemsView] = new List<View>();
            INotifyCollectionChanged watched = null;
            void Realize()
            {
                if (watched != null)
                    watched.CollectionChanged -= OnItemsChanged;
                watched = itemsView.ItemsSource as INotifyCollectionChanged;
                if (watched != null)
                    watched.CollectionChanged += OnItemsChanged;
                Items[itemsView] = CreateItems(itemsView);
                LayoutItems(itemsView);
            }

            void OnItemsChanged(object s, NotifyCollectionChangedEventArgs e) => Realize();
            itemsView.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(ItemsView.ItemsSource) || e.PropertyName == nameof(ItemsView.ItemTemplate))
                    Realize();
                else if (e.PropertyName == nameof(CarouselView.Position))
                    LayoutItems(itemsView);
            };
            itemsView.SizeChanged += (s, e) => LayoutItems(itemsView);
            itemsView.ScrollToRequested += (s, e) =>
            {
                if (itemsView is CarouselView carousel)
                    carousel.Position = e.Index;
            };
            Realize();
        }

        private static List<View> CreateItems(ItemsView itemsView)
        {
            var views = new List<View>();
            if (itemsView.ItemsSource == null || itemsView.ItemTemplate == null)
                return views;
            foreach (var item in itemsView.ItemsSource)
            {
                var template = itemsView.ItemTemplate is DataTemplateSelector selector
                    ? selector.SelectTemplate(item, itemsView)
                    : itemsView.ItemTemplate;
                var view = (View) template.CreateContent();
                view.BindingContext = item;
                view.Parent = itemsView;
                Enable(view);
                views.Add(view);
            }

            return views;
        }

        /// <summary>
        /// A carousel shows the item at its position over its whole size; a collection puts its
        /// items in rows of its grid's span, each as high as it asks.
        /// </summary>
        private static void LayoutItems(ItemsView itemsView)
        {
            var views = Items[itemsView];
            if (itemsView.Width <= 0 || views.Count == 0)
                return;
            if (itemsView is CarouselView carousel)
            {
                for (var i = 0; i < views.Count; i++)
                    views[i].IsVisible = i == carousel.Position;
                views[Math.Min(Math.Max(carousel.Position, 0), views.Count - 1)].Layout(new Rectangle(0, 0, itemsView.Width, itemsView.Height));
                return;
            }

            var span = (itemsView as StructuredItemsView)?.ItemsLayout is GridItemsLayout grid ? grid.Span : 1;
            var width = itemsView.Width / span;
            double y = 0;
            for (var row = 0; row * span < views.Count; row++)
            {
                var cells = views.Skip(row * span).Take(span).ToList();
                var height = cells.Max(v => v.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height);
                for (var column = 0; column < cells.Count; column++)
                    cells[column].Layout(new Rectangle(column * width, y, width, height));
                y += height;
            }
        }

        #endregion

        #region The tree

        /// <summary>
        /// The visible elements of each layer with their bounds on the screen, their texts and
        /// images, and "tap" where they take a tap.
        /// </summary>
        public static string Tree()
        {
            var text = new StringBuilder();
            foreach (var page in Layers)
            {
                text.AppendLine($"{(page is PopupPage ? "popup" : "page")} {page.GetType().Name}");
                foreach (var child in Children(page))
                    Describe(child, 1, text);
            }

            return text.ToString();
        }

        private static void Describe(Element element, int depth, StringBuilder text)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var bounds = Bounds(element);
            var line = $"{new string(' ', depth * 2)}{element.GetType().Name} [{bounds.X:0},{bounds.Y:0} {bounds.Width:0}x{bounds.Height:0}]";
            switch (element)
            {
                case var _ when DescribeView(element) is string description:
                    line += $" {description}";
                    break;
                case Label label:
                    line += $" \"{(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text)?.Replace(Environment.NewLine, "\\n")}\"";
                    break;
                case Image image:
                    line += $" {DescribeImage(image.Source)}";
                    break;
            }

            if (TakesTap(element))
                line += " tap";
            text.AppendLine(line);
            foreach (var child in Children(element))
                Describe(child, depth + 1, text);
        }

        #endregion

        #region Input

        /// <summary>
        /// A tap at a point of the screen, in device-independent units: it goes to the topmost
        /// visible element there that takes input, in the top popup if there is one.
        /// </summary>
        public static string Tap(double x, double y)
        {
            var layer = Layers.LastOrDefault();
            var target = layer == null ? null : HitTest(layer, new Point(x, y));
            switch (target)
            {
                case null:
                    return "nothing takes a tap there";
                case SKCanvasView canvas when canvas.EnableTouchEvents:
                    var bounds = Bounds(canvas);
                    var location = new SKPoint((float) ((x - bounds.X) * Density), (float) ((y - bounds.Y) * Density));
                    canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Pressed, location, true));
                    canvas.SendTouch(new SKTouchEventArgs(1, SKTouchAction.Released, location, false));
                    break;
                default:
                    foreach (var recognizer in ((View) target).GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        recognizer.SendTapped((View) target);
                    break;
            }

            return $"tapped {Name(target)}";
        }

        /// <summary>
        /// A swipe over the view of the page on top that takes pans: started, the running totals,
        /// completed. Popups above the page take it instead, and they take no pans.
        /// </summary>
        public static string Swipe(double dx, double dy)
        {
            var layer = Layers.LastOrDefault();
            var view = layer is PopupPage ? null : Descendants(layer).OfType<View>()
                .FirstOrDefault(v => v.IsVisible && v.GestureRecognizers.OfType<PanGestureRecognizer>().Any());
            if (view == null)
                return "nothing takes a swipe";
            foreach (var pan in view.GestureRecognizers.OfType<PanGestureRecognizer>().ToList())
            {
                pan.SendPanStarted(view, 1);
                for (var step = 1; step <= 5; step++)
                    pan.SendPan(view, dx * step / 5, dy * step / 5, 1);
                pan.SendPanCompleted(view, 1);
            }

            return $"swiped {Name(view)}";
        }

        /// <summary>
        /// The back key goes to the page on top; unhandled, a modal page is popped, and at the
        /// root the app closes: then this returns false.
        /// </summary>
        public static bool Back()
        {
            var main = _application.MainPage;
            var top = main.Navigation.ModalStack.LastOrDefault() ?? main;
            if (top.SendBackButtonPressed())
                return true;
            if (top == main)
                return false;
            main.Navigation.PopModalAsync();
            return true;
        }

        private static Element HitTest(Element element, Point point)
        {
            foreach (var child in Children(element).Reverse())
            {
                if (child is VisualElement visual && (!visual.IsVisible || visual.InputTransparent || !Bounds(child).Contains(point)))
                    continue;
                var hit = HitTest(child, point);
                if (hit != null)
                    return hit;
            }

            return TakesTap(element) ? element : null;
        }

        private static bool TakesTap(Element element) =>
            element is SKCanvasView canvas && canvas.EnableTouchEvents
            || element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        #endregion

        #region The picture

        /// <summary>
        /// A PNG of the screen in pixels: the Skia views paint themselves at their bounds, the
        /// app's views through their renderers, and images draw their pictures.
        /// </summary>
        public static void Shot(string path)
        {
            var info = new SKImageInfo((int) (Size.Width * Density), (int) (Size.Height * Density));
            using var surface = SKSurface.Create(info);
            surface.Canvas.Clear(SKColors.Black);
            foreach (var page in Layers)
                foreach (var element in Descendants(page))
                    Paint(element, surface.Canvas);
            using var image = surface.Snapshot();
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            using var file = File.Create(path);
            data.SaveTo(file);
        }

        private static void Paint(Element element, SKCanvas screen)
        {
            var bounds = Bounds(element);
            var rect = new SKRect((float) (bounds.X * Density), (float) (bounds.Y * Density),
                (float) (bounds.Right * Density), (float) (bounds.Bottom * Density));
            if (rect.Width < 1 || rect.Height < 1)
                return;

            if (element is Image image)
            {
                var picture = ImagePicture?.Invoke(image.Source);
                if (picture != null)
                    DrawPicture(screen, picture, rect, image.Aspect);
                return;
            }

            Action<SKSurface, SKImageInfo> paint = null;
            var renderer = Renderers.FirstOrDefault(r => r.Key.IsInstanceOfType(element)).Value;
            if (renderer != null)
                paint = (s, i) => renderer((View) element, s, i);
            else if (element is SKCanvasView canvasView)
                paint = canvasView.SendPaintSurface;
            else if (element is SKGLView glView)
                paint = glView.SendPaintSurface;
            if (paint == null)
                return;

            var info = new SKImageInfo((int) rect.Width, (int) rect.Height);
            using var surface = SKSurface.Create(info);
            paint(surface, info);
            using var snapshot = surface.Snapshot();
            screen.DrawImage(snapshot, rect.Left, rect.Top);
        }

        private static void DrawPicture(SKCanvas canvas, SKPicture picture, SKRect rect, Aspect aspect)
        {
            var size = picture.CullRect;
            var scaleX = rect.Width / size.Width;
            var scaleY = rect.Height / size.Height;
            if (aspect != Aspect.Fill)
                scaleX = scaleY = aspect == Aspect.AspectFill ? Math.Max(scaleX, scaleY) : Math.Min(scaleX, scaleY);
            canvas.Save();
            canvas.ClipRect(rect);
            canvas.Translate(rect.MidX - size.Width * scaleX / 2, rect.MidY - size.Height * scaleY / 2);
            canvas.Scale(scaleX, scaleY);
            canvas.DrawPicture(picture);
            canvas.Restore();
        }

        #endregion

        /// <summary>The element's children in drawing order, the realised items of an items view included.</summary>
        private static IEnumerable<Element> Children(Element element) =>
            element is ItemsView itemsView && Items.TryGetValue(itemsView, out var items)
                ? items.Where(v => v.IsVisible && v.Bounds.IntersectsWith(new Rectangle(0, 0, itemsView.Width, itemsView.Height)))
                : (IEnumerable<Element>) element.LogicalChildren;

        private static IEnumerable<Element> Descendants(Element element)
        {
            foreach (var child in Children(element))
            {
                if (child is VisualElement visual && !visual.IsVisible)
                    continue;
                yield return child;
                foreach (var descendant in Descendants(child))
                    yield return descendant;
            }
        }

        /// <summary>The element's bounds on the screen.</summary>
        private static Rectangle Bounds(Element element)
        {
            if (!(element is VisualElement visual))
                return Rectangle.Zero;
            var bounds = visual.Bounds;
            for (var parent = visual.Parent as VisualElement; parent != null; parent = parent.Parent as VisualElement)
                bounds = bounds.Offset(parent.X, parent.Y);
            return bounds;
        }

        private static string Name(Element element)
        {
            var description = element switch
            {
                Label label => $" \"{label.Text}\"",
                _ => string.Empty
            };
            var bounds = Bounds(element);
            return string.Format(CultureInfo.InvariantCulture, "{0}{1} at [{2:0},{3:0} {4:0}x{5:0}]",
                element.GetType().Name, description, bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }
    }
}
