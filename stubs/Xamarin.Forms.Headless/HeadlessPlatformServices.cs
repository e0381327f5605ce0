// Stand-in for the platform services, device info, ticker and system resources that the
// Xamarin.Forms Android platform installs.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    /// <summary>
    /// Supplies Xamarin.Forms' platform services without a device: posted work and timer callbacks
    /// go onto the MainThread queue, the ticker signals from there, screen sizes come from
    /// DeviceDisplay, and labels and images get estimated sizes instead of native measurement.
    /// </summary>
    internal sealed class HeadlessPlatformServices : IPlatformServices
    {
        private const double DefaultFontSize = 14;
        private static readonly HttpClient Http = new HttpClient();
        private readonly MainThread _mainThread;

        public HeadlessPlatformServices(MainThread mainThread)
        {
            _mainThread = mainThread;
        }

        public bool IsInvokeRequired => !_mainThread.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light, unlike the Android platform, which follows the system's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _mainThread.Enqueue(action);

        /// <summary>
        /// Runs the callback on the main thread after each interval, counted from the end of the
        /// last run, while it returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _mainThread.Enqueue(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return DefaultFontSize;
            }
        }

        /// <summary>No named colours: Color.Default.</summary>
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// Throws, whereas the Android services return isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("No isolated storage on the headless platform.");

        /// <summary>
        /// Only writes the URI to the console; the Android services open it with an intent.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"open uri: {uri}");

        public void QuitApplication() => HeadlessPlatform.OnQuitRequested();

        /// <summary>
        /// Labels measure from their text and font size, images through
        /// HeadlessPlatform.ImageSizeProvider; other views have no size of their own.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Sizes are estimated here, not measured by native controls as on Android.
            switch (view)
            {
                case Label label:
                    return new SizeRequest(MeasureText(label, widthConstraint));
                case Image image:
                    return new SizeRequest(HeadlessPlatform.ImageSizeProvider?.Invoke(image.Source) ?? Size.Zero);
                default:
                    return new SizeRequest(Size.Zero);
            }
        }

        /// <summary>
        /// Each character is 0.6 font sizes wide and each line 1.2 high; lines wrap at the width
        /// constraint when it is finite.
        /// </summary>
        private static Size MeasureText(Label label, double widthConstraint)
        {
            var text = label.FormattedText != null
                ? string.Concat(label.FormattedText.Spans.Select(s => s.Text))
                : label.Text ?? "";
            var fontSize = label.FontSize > 0 ? label.FontSize : DefaultFontSize;
            var charWidth = 0.6 * fontSize;
            var perLine = double.IsInfinity(widthConstraint) || double.IsNaN(widthConstraint)
                ? int.MaxValue
                : Math.Max(1, (int)(widthConstraint / charWidth));

            double width = 0;
            var lines = 0;
            foreach (var line in text.Replace("\r", "").Split('\n'))
            {
                width = Math.Max(width, Math.Min(line.Length, perLine) * charWidth);
                lines += line.Length == 0 ? 1 : (line.Length - 1) / perLine + 1;
            }

            return new Size(width, lines * 1.2 * fontSize);
        }
    }

    /// <summary>Sends Forms' animation signals from the main thread about 60 times a second.</summary>
    internal sealed class HeadlessTicker : Ticker
    {
        private int _run;

        protected override void EnableTimer()
        {
            var run = ++_run;
            Device.StartTimer(TimeSpan.FromMilliseconds(16), () =>
            {
                if (run != _run)
                    return false;
                SendSignals(-1);
                return run == _run;
            });
        }

        protected override void DisableTimer() => _run++;
    }

    /// <summary>The screen of Xamarin.Essentials' DeviceDisplay.MainDisplayInfo.</summary>
    internal sealed class HeadlessDeviceInfo : DeviceInfo
    {
        private static Xamarin.Essentials.DisplayInfo Display => Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;

        public override Size PixelScreenSize => new Size(Display.Width, Display.Height);

        public override Size ScaledScreenSize => new Size(Display.Width / Display.Density, Display.Height / Display.Density);

        public override double ScalingFactor => Display.Density;
    }

    internal sealed class HeadlessSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
