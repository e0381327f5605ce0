/*
 * Exposes a bindable progress value and two colours and paints a rounded bar. It fills the whole
 * surface with the background pill first, then draws the foreground pill over it, sized to the
 * clamped Progress. Both pills share the same corner radius, so the fill keeps the bar's rounded
 * ends.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ZalvoTec.UI
{
    /// <summary>
    /// A flat bar filled from the left by Progress (0 to 1); the platform renderer calls
    /// OnPaintSurface to draw it.
    /// </summary>
    public class ProgressBar : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            nameof(Progress), typeof(float), typeof(ProgressBar), 0f);

        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(
            nameof(ProgressColor), typeof(Color), typeof(ProgressBar), Color.White);

        public static readonly BindableProperty ProgressBackgroundColorProperty = BindableProperty.Create(
            nameof(ProgressBackgroundColor), typeof(Color), typeof(ProgressBar), Color.Gray);

        public float Progress
        {
            get => (float) GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public Color ProgressColor
        {
            get => (Color) GetValue(ProgressColorProperty);
            set => SetValue(ProgressColorProperty, value);
        }

        public Color ProgressBackgroundColor
        {
            get => (Color) GetValue(ProgressBackgroundColorProperty);
            set => SetValue(ProgressBackgroundColorProperty, value);
        }

        public void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;
            canvas.Clear();
            // A corner radius of half the height makes both ends fully round.
            var radius = e.Info.Height / 2f;
            using var paint = new SKPaint { IsAntialias = true, Color = ToSkColor(ProgressBackgroundColor) };
            canvas.DrawRoundRect(0, 0, e.Info.Width, e.Info.Height, radius, radius, paint);
            paint.Color = ToSkColor(ProgressColor);
            // Progress is clamped to 0..1: 0.25 on a 200 px surface fills 50 px, 1.5 fills the
            // full width, and -0.2 draws a zero-width foreground.
            canvas.DrawRoundRect(0, 0, e.Info.Width * System.Math.Min(1, System.Math.Max(0, Progress)), e.Info.Height, radius, radius, paint);
        }

        /// <summary>
        /// Forms colour channels are doubles from 0 to 1; multiplying by 255 and casting truncates,
        /// so 0.5 gives 127.
        /// </summary>
        private static SKColor ToSkColor(Color color) =>
            new SKColor((byte) (color.R * 255), (byte) (color.G * 255), (byte) (color.B * 255), (byte) (color.A * 255));
    }
}
