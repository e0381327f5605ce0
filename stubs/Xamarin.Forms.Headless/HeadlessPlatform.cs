// Stand-in for the Xamarin.Forms Android platform, which can't run here: installs the platform
// services Forms needs and gives hosts and tests their way onto the main thread.
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    public static class HeadlessPlatform
    {
        private static readonly object InitLock = new object();
        private static MainThread _mainThread;

        /// <summary>
        /// The intrinsic size of an image's source in device-independent units, or null when
        /// unknown (then the image measures 0 x 0). Set by the side that knows the sources.
        /// </summary>
        public static Func<ImageSource, Size?> ImageSizeProvider { get; set; }

        /// <summary>Raised when the app asks to close (Device's QuitApplication).</summary>
        public static event EventHandler QuitRequested;

        /// <summary>
        /// Raised on the main thread for an exception that escaped work run there (async void
        /// included); without a handler the exception is written to standard error.
        /// </summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>
        /// Starts the main thread and installs the platform services, the device's screen and the
        /// system resources. Later calls do nothing.
        /// </summary>
        public static void Init()
        {
            lock (InitLock)
            {
                if (_mainThread != null)
                    return;
                _mainThread = new MainThread();
                Device.PlatformServices = new HeadlessPlatformServices(_mainThread);
                Device.Info = new HeadlessDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HeadlessSystemResourcesProvider());
            }
        }

        private static MainThread MainThread =>
            _mainThread ?? throw new InvalidOperationException("HeadlessPlatform.Init() has not been called.");

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Invoke(Action action) => Run<object>(() =>
        {
            action();
            return null;
        });

        /// <summary>Runs the function on the main thread, waits for it and returns its result.</summary>
        public static T Run<T>(Func<T> func)
        {
            if (MainThread.IsCurrent)
                return func();

            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                MainThread.Enqueue(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            error?.Throw();
            return result;
        }

        /// <summary>
        /// Starts the work on the main thread; the task completes when the work's task has, its
        /// awaits having come back to the main thread.
        /// </summary>
        public static Task InvokeAsync(Func<Task> work)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            MainThread.Enqueue(async () =>
            {
                try
                {
                    await work();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        /// <summary>
        /// Blocks until the main thread has nothing queued or running. Timers post their work
        /// when they fire, so one that fires later is not waited for. Not on the main thread.
        /// </summary>
        public static void WaitIdle()
        {
            if (MainThread.IsCurrent)
                throw new InvalidOperationException("WaitIdle can't be called on the main thread.");
            MainThread.WaitIdle();
        }

        internal static void OnQuitRequested() => QuitRequested?.Invoke(null, EventArgs.Empty);

        internal static void OnUnhandledException(Exception e)
        {
            var handler = UnhandledException;
            if (handler != null)
                handler(e);
            else
                Console.Error.WriteLine($"Unhandled exception on the main thread: {e}");
        }
    }
}
