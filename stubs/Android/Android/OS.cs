// Stand-in for Android.OS: the build version, Bundle, CancellationSignal, and the main thread's
// message loop (Looper, MessageQueue, Handler). The main looper runs posted work and timers one at a
// time on its thread, which gets a SynchronizationContext that posts back to it (as Xamarin.Android
// gives the UI thread); an exception escaping a message stops the loop and is rethrown from Loop (the
// app crashes). MessageQueue.IsIdle and the idle handlers tell the device when the app has settled.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBean = 16,
        JellyBeanMr1 = 17,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The phone runs Android 14.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;

            public static string Release => "14";
        }

        public static string Manufacturer => Xamarin.Essentials.Implementation.DeviceHost.Manufacturer;
        public static string Model => Xamarin.Essentials.Implementation.DeviceHost.DeviceModel;
    }

    /// <summary>A map of string keys to values, as intents and saved state carry them.</summary>
    public sealed class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new();

        public Bundle()
        {
        }

        /// <summary>A shared empty bundle; it is never written to.</summary>
        public static Bundle Empty { get; } = new();

        public bool IsEmpty => _values.Count == 0;

        public ICollection<string> KeySet() => _values.Keys;

        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public string GetString(string key) => Get(key) as string;

        public void PutString(string key, string value) => Put(key, value);

        public void PutAll(Bundle bundle)
        {
            foreach (var pair in bundle._values) Put(pair.Key, pair.Value);
        }

        private void Put(string key, object value)
        {
            if (ReferenceEquals(this, Empty)) throw new InvalidOperationException("Bundle.Empty is read-only");
            _values[key] = value;
        }
    }

    public sealed class CancellationSignal : Java.Lang.Object
    {
        private readonly CancellationTokenSource _source = new();

        public void Cancel() => _source.Cancel();
    }

    public sealed class Looper
    {
        [ThreadStatic] private static Looper _mine;

        private Looper(Thread thread)
        {
            Thread = thread;
            Queue = new MessageQueue();
        }

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; }

        public MessageQueue Queue { get; }

        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        public static void Prepare()
        {
            if (_mine != null) throw new InvalidOperationException("Only one Looper may be created per thread");
            _mine = new Looper(Thread.CurrentThread);
        }

        public static void PrepareMainLooper()
        {
            Prepare();
            MainLooper = _mine;
        }

        /// <summary>Runs this thread's messages until Quit.</summary>
        public static void Loop()
        {
            var looper = _mine ?? throw new InvalidOperationException("No Looper; Looper.Prepare() wasn't called on this thread.");
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(looper));
            looper.Queue.Run();
        }

        public void Quit() => Queue.Quit();
    }

    /// <summary>The messages of a looper, each due at a time (uptime milliseconds).</summary>
    public sealed class MessageQueue
    {
        public interface IIdleHandler
        {
            /// <summary>Called when the queue has no message due; false removes the handler.</summary>
            bool QueueIdle();
        }

        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        private readonly PriorityQueue<Action, (long due, long seq)> _messages = new();
        private readonly List<IIdleHandler> _idleHandlers = new();
        private long _seq;
        private bool _quit;
        private bool _running;

        internal static long UptimeMillis => Clock.ElapsedMilliseconds;

        /// <summary>How many messages have run so far.</summary>
        public long ProcessedCount { get; private set; }

        /// <summary>True when no message is running and none is due now.</summary>
        public bool IsIdle
        {
            get
            {
                lock (_messages)
                    return !_running && !(_messages.TryPeek(out _, out var key) && key.due <= UptimeMillis);
            }
        }

        public void AddIdleHandler(IIdleHandler handler)
        {
            lock (_messages) _idleHandlers.Add(handler);
        }

        internal void Enqueue(Action action, long due)
        {
            lock (_messages)
            {
                if (_quit) return;
                _messages.Enqueue(action, (due, _seq++));
                Monitor.PulseAll(_messages);
            }
        }

        internal void Quit()
        {
            lock (_messages)
            {
                _quit = true;
                Monitor.PulseAll(_messages);
            }
        }

        internal void Run()
        {
            var idleRan = false;
            while (true)
            {
                Action next = null;
                lock (_messages)
                {
                    while (true)
                    {
                        if (_quit) return;
                        var now = UptimeMillis;
                        if (_messages.TryPeek(out _, out var key) && key.due <= now)
                        {
                            next = _messages.Dequeue();
                            _running = true;
                            break;
                        }
                        if (!idleRan) break;
                        var wait = _messages.TryPeek(out _, out key) ? (int)Math.Min(key.due - now, int.MaxValue) : Timeout.Infinite;
                        Monitor.Wait(_messages, wait);
                    }
                }

                if (next == null)
                {
                    // The queue just went idle: the idle handlers run once until new work comes.
                    idleRan = true;
                    IIdleHandler[] handlers;
                    lock (_messages) handlers = _idleHandlers.ToArray();
                    foreach (var handler in handlers)
                        if (!handler.QueueIdle())
                            lock (_messages) _idleHandlers.Remove(handler);
                    continue;
                }

                try
                {
                    next();
                }
                finally
                {
                    lock (_messages)
                    {
                        _running = false;
                        ProcessedCount++;
                    }
                    idleRan = false;
                }
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        public Handler(Looper looper) => _looper = looper ?? throw new ArgumentNullException(nameof(looper));

        public Looper Looper => _looper;

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Queue.Enqueue(action, MessageQueue.UptimeMillis + Math.Max(0, delayMillis));
            return true;
        }
    }

    internal sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;
        private readonly Handler _handler;

        public LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
            _handler = new Handler(looper);
        }

        public override void Post(SendOrPostCallback d, object state) => _handler.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            Exception error = null;
            _handler.Post(() =>
            {
                try { d(state); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            done.Wait();
            if (error != null) throw error;
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
