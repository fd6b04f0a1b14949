// Stand-in for Android.Runtime (Mono.Android's bridge to Java) as BraraRen.Mobile.Android uses it: the handle-ownership
// argument of peer constructors, JavaCast, and the resource id refresh the generated Resource classes
// call. There is no Java side here, so a cast is a plain .NET cast and resource ids are fixed.
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        nint Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject =>
            instance == null ? null : instance as TResult ?? throw new InvalidCastException(
                $"Unable to convert instance of type '{instance.GetType().FullName}' to type '{typeof(TResult).FullName}'.");
    }

    public static class ResourceIdManager
    {
        /// <summary>The app's resource ids are the constants compiled into it; nothing to update.</summary>
        public static void UpdateIdValues()
        {
        }
    }
}
