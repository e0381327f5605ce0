/*
 * The assembly attribute registers this handler for SvgImageSource. It trims the name, loads the
 * Skia picture, sizes a Skia bitmap from the picture's bounds and converts the drawn result to an
 * Android bitmap.
 */
using Android.Content;
using Android.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Android;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZalvoTec.Helpers;

[assembly: ExportImageSourceHandler(typeof(SvgImageSource), typeof(ZalvoTec.Droid.Renderers.SvgImageSourceHandler))]

namespace ZalvoTec.Droid.Renderers
{
    /// <summary>
    /// Lets Image show a SvgImageSource: the embedded SVG is drawn at the display density into a
    /// bitmap.
    /// </summary>
    public class SvgImageSourceHandler : IImageSourceHandler
    {
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            var path = ((SvgImageSource)imagesource).EmbeddedPath;
            // GetSvgAsync appends ".svg" itself.
            var name = path.EndsWith(".svg", StringComparison.OrdinalIgnoreCase) ? path.Substring(0, path.Length - 4) : path;
            var picture = (await ImageHelper.GetSvgAsync(name)).Picture;
            var bounds = picture.CullRect;
            var density = context.Resources.DisplayMetrics.Density;

            // A 24x24 picture at density 2.75 gives 66x66 pixels; Ceiling rounds fractional sizes
            // up so the right and bottom edges are not cut off.
            using (var bitmap = new SKBitmap((int)Math.Ceiling(bounds.Width * density), (int)Math.Ceiling(bounds.Height * density)))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Transparent);
                canvas.Scale(density);
                // Scaling comes before the translate, so the shift by the negative cull origin is
                // in picture units; a picture whose bounds do not start at zero still lands at the
                // bitmap's top-left.
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.DrawPicture(picture);
                return bitmap.ToBitmap();
            }
        }
    }
}
