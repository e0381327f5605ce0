/*
 * Loads embedded images through ResourceHelper's name lookup. Raster images are decoded into a new
 * SKImage on every call. SVGs are parsed into SKSvg on a worker thread and kept in a static cache
 * shared by all callers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZalvoTec.Services;
using ZalvoTec.Services.Interfaces;
using SkiaSharp;
using SvgExtensions.ffimageloading;
using Xamarin.Forms;

namespace ZalvoTec.Helpers
{
    public sealed class ImageHelper : ResourceHelper
    {
        /// <summary>
        /// Keyed by the name passed to GetSvgAsync, without the .svg suffix.
        /// </summary>
        private static readonly ICachingService<string, SKSvg> Cache = new SimpleCachingService<string, SKSvg>();

        private static SKImage GetImage(string name)
        {
            using (var stream = GetMemoryStream(name))
            {
                return SKImage.FromEncodedData(stream);
            }
        }

        public static Task<SKImage> GetImageAsync(string name) => Task.Run(() => GetImage(name));

        private static SKSvg GetSvg(string name)
        {
            // The .svg suffix is appended here, so callers pass the bare name. The stream is
            // disposed once Load has read it.
            using (var stream = GetMemoryStream($"{name}.svg"))
            {
                var svg = new SKSvg();
                svg.Load(stream, default(CancellationToken));
                return svg;
            }
        }


        public static async Task<SKSvg> GetSvgAsync(string name)
        {
            if (Cache.TryGetValue(name, out var skSvg))
            {
                return skSvg;
            }

            var result = await Task.Run(() => GetSvg(name));
            Cache.TryCache(name, result);
            return result;
        }
    }

    public class SvgImageSource : ImageSource
    {
        public string EmbeddedPath { get; }
        private SvgImageSource(string path) => EmbeddedPath = path;
        public static SvgImageSource FromPath(string embeddedPath) => new SvgImageSource(embeddedPath);
    }
}
