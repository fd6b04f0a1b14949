// Stand-in for the Java runtime classes of Mono.Android that BraraRen.Mobile.Android calls: Java.Lang.Object (the base of
// every Android object), Runnable, System.currentTimeMillis, java.util.Random and Executor.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>The base of the Android objects; here a plain .NET object with no Java peer.</summary>
    public class Object : IJavaObject
    {
        public Object()
        {
        }

        public Object(nint handle, JniHandleOwnership transfer)
        {
        }

        public nint Handle => 0;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable(string message) : base(message)
        {
        }

        public nint Handle => 0;

        public void Dispose()
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        private readonly Action _action;

        public Runnable(Action action) => _action = action;

        public void Run() => _action();
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.Util
{
    public class Random : Java.Lang.Object
    {
        private readonly System.Random _random = new();

        public int NextInt() => _random.Next(int.MinValue, int.MaxValue);
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor : IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }
}
