/*
 * Draws the SVG picture for its current touch state, fitted and centred in the canvas. Setting
 * SvgImageSource reloads every picture asynchronously and redraws once all are in. Each touch
 * change stores the new state and invalidates the surface, so the next paint picks the matching
 * picture. A release resets to the default look before Command runs.
 */
using System.Collections.Generic;
using System.Windows.Input;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SvgExtensions.ffimageloading;
using Xamarin.Forms;
using ZalvoTec.Helpers;

namespace ZalvoTec.UI
{
    /// <summary>
    /// A button drawn from the embedded SVG of its state; a tap runs Command when it can execute.
    /// </summary>
    public class SvgButton : SKCanvasView
    {
        public enum States
        {
            Default,
            Pressed
        }

        /// <summary>
        /// Only assigning a different dictionary fires the reload; changing entries of the same
        /// dictionary in place does not.
        /// </summary>
        public static readonly BindableProperty SvgImageSourceProperty = BindableProperty.Create(
            nameof(SvgImageSource), typeof(Dictionary<States, string>), typeof(SvgButton),
            propertyChanged: (b, o, n) => ((SvgButton) b).LoadAsync());

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(SvgButton));

        private readonly Dictionary<States, SKSvg> _pictures = new Dictionary<States, SKSvg>();
        private States _state = States.Default;

        public Dictionary<States, string> SvgImageSource
        {
            get => (Dictionary<States, string>) GetValue(SvgImageSourceProperty);
            set => SetValue(SvgImageSourceProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public SvgButton()
        {
            // Without this, SkiaSharp does not deliver touches to OnTouch.
            EnableTouchEvents = true;
        }

        /// <summary>
        /// Pictures are cleared first, so paints during loading see only those loaded so far. Each
        /// source path is expected to end with .svg, since that many characters are removed before
        /// the lookup.
        /// </summary>
        private async void LoadAsync()
        {
            var sources = SvgImageSource;
            _pictures.Clear();
            if (sources != null)
            {
                foreach (var source in sources)
                    // ImageHelper appends the extension itself.
                    _pictures[source.Key] = await ImageHelper.GetSvgAsync(source.Value.Substring(0, source.Value.Length - ".svg".Length));
            }

            InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);
            var canvas = e.Surface.Canvas;
            canvas.Clear();
            // A state without its own image shows the default one.
            if (!_pictures.TryGetValue(_state, out var svg) && !_pictures.TryGetValue(States.Default, out svg))
                return;

            var bounds = svg.Picture.CullRect;
            // Uniform fit: a 100x50 picture on a 300x300 surface gives scale min(3, 6) = 3, so it
            // is drawn 300x150 and shifted (300 - 150) / 2 = 75 down to centre it.
            var scale = System.Math.Min(e.Info.Width / bounds.Width, e.Info.Height / bounds.Height);
            // Save and Restore keep the translate and scale from affecting later drawing on the
            // same canvas.
            canvas.Save();
            canvas.Translate((e.Info.Width - bounds.Width * scale) / 2, (e.Info.Height - bounds.Height * scale) / 2);
            canvas.Scale(scale);
            canvas.DrawPicture(svg.Picture);
            canvas.Restore();
        }

        protected override void OnTouch(SKTouchEventArgs e)
        {
            base.OnTouch(e);
            switch (e.ActionType)
            {
                case SKTouchAction.Pressed:
                    SetState(States.Pressed);
                    break;
                case SKTouchAction.Released:
                    SetState(States.Default);
                    if (Command?.CanExecute(null) == true)
                        Command.Execute(null);
                    break;
                case SKTouchAction.Cancelled:
                    SetState(States.Default);
                    break;
            }

            // Marking every touch handled keeps SkiaSharp sending the rest of the gesture,
            // including the release that runs the command.
            e.Handled = true;
        }

        private void SetState(States state)
        {
            _state = state;
            InvalidateSurface();
        }
    }
}
