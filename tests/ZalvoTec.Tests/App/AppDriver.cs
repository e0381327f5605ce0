using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using ZalvoTec.Droid.Headless;

namespace ZalvoTec.Tests.App
{
    /// <summary>
    /// Starts App on the platform stand-in as the host does, and drives it as a user would:
    /// taps on what the screen shows, swipes, back, sleep; what the app writes out is kept.
    /// </summary>
    internal sealed class AppDriver : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;
        private readonly System.Collections.Concurrent.ConcurrentQueue<Exception> _errors = new System.Collections.Concurrent.ConcurrentQueue<Exception>();

        public ZalvoTec.App App { get; }

        /// <param name="fresh">Starts with no stored results and settings as on a new install.</param>
        /// <param name="config">A configuration stored as newer than the shipped one.</param>
        /// <param name="firstRun">Whether the rules open by themselves with the first level.</param>
        public AppDriver(bool fresh = true, string config = "", bool firstRun = false)
        {
            if (fresh)
            {
                Settings.Results.Clear();
                Settings.Results = Settings.Results;
                Settings.IsFirstRun = firstRun;
                Settings.IsMute = false;
                Settings.ShowRate = true;
                Settings.Config = config;
                Services.SoundService.Instance.UnMute();
            }

            Console.SetOut(TextWriter.Synchronized(_output));
            // On a phone an exception escaping the main thread's work ends the app.
            HeadlessPlatform.UnhandledException += _errors.Enqueue;
            App = HeadlessDroid.Start();
            Settle();
        }

        /// <summary>What the app and its stand-ins wrote out so far.</summary>
        public string Output => _output.ToString();

        public string Tree => HeadlessPlatform.Run(HeadlessScreen.Tree);

        public Page Top => HeadlessPlatform.Run(() => HeadlessScreen.Layers.Last());

        /// <summary>
        /// Taps the middle of the first element whose line in the tree holds the text, in the
        /// topmost layer that shows one.
        /// </summary>
        public void Tap(string text)
        {
            var layers = Regex.Split(Tree, @"\n(?=\S)").Reverse();
            var line = layers.SelectMany(l => l.Split('\n')).FirstOrDefault(l => l.Contains(text))
                       ?? throw new InvalidOperationException($"Nothing on the screen shows {text}:\n{Tree}");
            var bounds = Regex.Match(line, @"\[(-?\d+),(-?\d+) (\d+)x(\d+)\]").Groups;
            double Value(int i) => double.Parse(bounds[i].Value);
            Tap(Value(1) + Value(3) / 2, Value(2) + Value(4) / 2);
        }

        public string Tap(double x, double y) => Do(() => HeadlessScreen.Tap(x, y));

        public string Swipe(double dx, double dy) => Do(() => HeadlessScreen.Swipe(dx, dy));

        public bool Back() => Do(HeadlessScreen.Back);

        public void Sleep() => Do(() => App.SendSleep());

        public void Resume() => Do(() => App.SendResume());

        public T Do<T>(Func<T> action)
        {
            var result = HeadlessPlatform.Run(action);
            Settle();
            return result;
        }

        public void Do(Action action) => Do<object>(() =>
        {
            action();
            return null;
        });

        /// <summary>Waits until the condition holds on the main thread.</summary>
        public void WaitFor(Func<bool> condition, int seconds = 15)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!HeadlessPlatform.Run(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException($"Timed out; the screen shows:\n{Tree}\nOutput:\n{Output}");
                Thread.Sleep(20);
            }

            Settle();
        }

        public static void Settle()
        {
            HeadlessPlatform.WaitIdle();
            Thread.Sleep(300);
            HeadlessPlatform.WaitIdle();
        }

        /// <summary>Closes the popups and the modal pages, so their view models are destroyed.</summary>
        public void Dispose()
        {
            try
            {
                HeadlessPlatform.InvokeAsync(async () =>
                {
                    await PopupNavigation.Instance.PopAllAsync();
                    while (App.MainPage.Navigation.ModalStack.Count > 0)
                        await App.MainPage.Navigation.PopModalAsync();
                }).Wait();
                Settle();
            }
            finally
            {
                Console.SetOut(_console);
                HeadlessPlatform.UnhandledException -= _errors.Enqueue;
            }

            if (!_errors.IsEmpty)
                throw new AggregateException("The app failed on the main thread", _errors);
        }
    }
}
