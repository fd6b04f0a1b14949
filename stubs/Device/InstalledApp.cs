using System;
using System.IO;
using System.Text.Json;
using Android.Content;
using Android.Runtime;
using BraraRen.Mobile.Android;

namespace BraraRen.Device
{
    /// <summary>The app installed on the phone (007): its application class and its packed settings.</summary>
    public static class InstalledApp
    {
        /// <summary>What Android does when the app's icon is tapped: create the application, then open the launcher activity.</summary>
        public static void Launch()
        {
            var application = new MobileApplication(0, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            application.StartActivity(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask));
        }

        /// <summary>The server address the app is built with (Api:Url of its appsettings.json asset).</summary>
        public static Uri ServerAddress()
        {
            using var settings = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "appsettings.json")));
            return new Uri(settings.RootElement.GetProperty("Api").GetProperty("Url").GetString());
        }
    }
}
