// Stand-in for the Android head (002_ZalvoTecDroid), which needs a phone: its platform services
// (analytics, ads), its renderers (ProgressBar, SvgImageSource images) and its start of App, on
// the Xamarin.Forms platform stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism;
using Prism.Ioc;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using SvgExtensions.ffimageloading;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using ZalvoTec.Helpers;
using ZalvoTec.Services.Interfaces;
using ZalvoTec.UI;
using ProgressBar = ZalvoTec.UI.ProgressBar;

namespace ZalvoTec.Droid.Headless
{
    public static class HeadlessDroid
    {
        private static readonly ConcurrentDictionary<string, SKPicture> Pictures = new ConcurrentDictionary<string, SKPicture>();

        /// <summary>
        /// Installs the platform with the head's renderers, creates App with the head's platform
        /// services and starts it on the screen, as the activity does.
        /// </summary>
        public static App Start()
        {
            HeadlessPlatform.Init();
            HeadlessScreen.Renderers[typeof(ProgressBar)] = (view, surface, info) =>
                ((ProgressBar) view).OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            HeadlessScreen.ImagePicture = Picture;
            HeadlessScreen.DescribeView = element => element is SvgButton button
                ? button.SvgImageSource?.Values.FirstOrDefault() ?? string.Empty
                : null;
            HeadlessScreen.DescribeImage = source => source is SvgImageSource svg ? svg.EmbeddedPath : source?.GetType().Name;
            HeadlessPlatform.ImageSizeProvider = source =>
                Picture(source) is SKPicture picture ? new Size(picture.CullRect.Width, picture.CullRect.Height) : (Size?) null;

            return HeadlessPlatform.Run(() =>
            {
                var app = new App(new HeadlessInitializer());
                HeadlessScreen.Attach(app);
                app.SendStart();
                return app;
            });
        }

        /// <summary>The SVG of an SvgImageSource, from the app's embedded resources.</summary>
        private static SKPicture Picture(ImageSource source) =>
            source is SvgImageSource svg
                ? Pictures.GetOrAdd(svg.EmbeddedPath, path => new SKSvg().Load(ResourceHelper.GetMemoryStream(path), CancellationToken.None))
                : null;
    }

    /// <summary>Registers the platform services that the Android head registers.</summary>
    public class HeadlessInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton(typeof(IEventTrackingService), typeof(ConsoleEventTrackingService));
            containerRegistry.RegisterSingleton(typeof(IInterstitialAd), typeof(InterstitialAd));
            containerRegistry.RegisterSingleton(typeof(IRewardedAd), typeof(RewardedAd));
        }
    }

    /// <summary>Analytics: each event and its parameters are written out.</summary>
    public class ConsoleEventTrackingService : IEventTrackingService
    {
        public Task TrackEventAsync(string eventId) => TrackEventAsync(eventId, new Dictionary<string, string>());

        public Task TrackEventAsync(string eventId, string paramName, string value) =>
            TrackEventAsync(eventId, new Dictionary<string, string> { { paramName, value } });

        public Task TrackEventAsync(string eventId, IDictionary<string, string> parameters)
        {
            Console.WriteLine($"event: {eventId} {string.Join(" ", parameters.Select(p => $"{p.Key}={p.Value}"))}");
            return Task.CompletedTask;
        }
    }

    /// <summary>An interstitial that shows nothing and completes.</summary>
    public class InterstitialAd : IInterstitialAd
    {
        public Task ShowAsync()
        {
            Console.WriteLine("ad: interstitial shown");
            return Task.CompletedTask;
        }
    }

    /// <summary>A rewarded ad that is always ready; the reward is earned.</summary>
    public class RewardedAd : IRewardedAd
    {
        public bool IsReady => true;

        public Task<bool> ShowAsync()
        {
            Console.WriteLine("ad: rewarded shown, reward earned");
            return Task.FromResult(true);
        }
    }
}
