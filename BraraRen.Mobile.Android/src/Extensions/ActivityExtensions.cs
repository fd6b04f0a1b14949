/*
 * Extension that starts activity type T with an explicit Intent. A null options bundle becomes
 * Bundle.Empty.
 */
using Android.App;
using Android.Content;

namespace BraraRen.Mobile.Android.Extensions
{
    public static class ActivityExtensions
    {
        public static void StartActivity<T>(this Activity current, global::Android.OS.Bundle options = null)
            where T : Activity
        {
            current.StartActivity(new Intent(current, typeof(T)), options ?? global::Android.OS.Bundle.Empty);
        }
    }
}
