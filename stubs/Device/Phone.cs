using System;
using System.Diagnostics;
using System.Threading;
using Android.OS;

namespace BraraRen.Device
{
    /// <summary>A mistake in a command (no such button...): reported, the app goes on.</summary>
    public sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The app's main thread (Android's main looper) and the device's view of it: work is run on it,
    /// and the device waits until the app has settled (no message due, no HTTP request open, for a
    /// quiet period) before it reads the screen. An exception escaping the main thread is a crash.
    /// </summary>
    public sealed class Phone
    {
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan IdleCap = TimeSpan.FromSeconds(20);

        private readonly ManualResetEventSlim _ready = new();
        private Handler _handler;
        private int _openRequests;
        private ActivityListener _http;

        /// <summary>The exception that stopped the main thread, once the app has crashed.</summary>
        public Exception Crash { get; private set; }

        /// <summary>An exception escaped one of the app's own threads (e.g. the push service's): a crash too.</summary>
        public void Fail(Exception e) => Crash ??= e;

        public void Start(Action startup)
        {
            // Every HttpClient request of the app is an activity of the "System.Net.Http" source.
            _http = new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.PropagationData,
                ActivityStarted = _ => Interlocked.Increment(ref _openRequests),
                ActivityStopped = _ => Interlocked.Decrement(ref _openRequests),
            };
            ActivitySource.AddActivityListener(_http);

            var thread = new Thread(() =>
            {
                Looper.PrepareMainLooper();
                _handler = new Handler(Looper.MainLooper);
                _handler.Post(startup);
                _ready.Set();
                try
                {
                    Looper.Loop();
                }
                catch (Exception e)
                {
                    Fail(e);
                }
            }) { Name = "main", IsBackground = true };
            thread.Start();
            _ready.Wait();
        }

        /// <summary>
        /// Runs the work on the main thread and returns its result; a CommandException comes back here.
        /// Any other exception is the app's: it escapes the main thread (a crash), unless the work is
        /// the device's own reading of the screen (appCode false), whose failure comes back here too.
        /// </summary>
        public T Run<T>(Func<T> work, bool appCode = true)
        {
            if (Crash != null) throw new CommandException("the app is not running");
            T result = default;
            Exception failure = null;
            using var done = new ManualResetEventSlim();
            _handler.Post(() =>
            {
                try
                {
                    result = work();
                }
                catch (Exception e) when (e is CommandException || !appCode)
                {
                    failure = e;
                }
                finally
                {
                    done.Set();
                }
            });
            while (!done.Wait(50))
                if (Crash != null) throw new CommandException("the app stopped");
            if (failure is CommandException) throw failure;
            if (failure != null) throw new InvalidOperationException("the device could not read the screen", failure);
            if (Crash != null) throw new CommandException("the app stopped");
            return result;
        }

        public void Run(Action work) => Run(() =>
        {
            work();
            return true;
        });

        /// <summary>Waits (up to a cap) until the app has been idle for the quiet period.</summary>
        public void WaitIdle()
        {
            var queue = Looper.MainLooper.Queue;
            var cap = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            var seen = queue.ProcessedCount;
            while (cap.Elapsed < IdleCap && Crash == null)
            {
                Thread.Sleep(15);
                var processed = queue.ProcessedCount;
                if (!queue.IsIdle || Volatile.Read(ref _openRequests) > 0 || processed != seen)
                {
                    seen = processed;
                    quiet.Restart();
                }
                else if (quiet.Elapsed >= Quiet)
                {
                    return;
                }
            }
        }

        public void Stop()
        {
            if (Crash == null && _handler != null) _handler.Post(() => Looper.MainLooper.Quit());
            _http?.Dispose();
        }
    }
}
