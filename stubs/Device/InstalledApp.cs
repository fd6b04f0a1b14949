using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Content;
using Android.Runtime;
using BraraRen.Mobile.Android;

namespace BraraRen.Device
{
    /// <summary>The app installed on the phone (BraraRen.Mobile.Android): its application class and its packed settings.</summary>
    public static class InstalledApp
    {
        /// <summary>The app's packed settings (its appsettings.json asset).</summary>
        private static string Settings => Path.Combine(AppContext.BaseDirectory, "Assets", "appsettings.json");

        /// <summary>What Android does when the app's icon is tapped: create the application, then open the launcher activity.</summary>
        public static void Launch()
        {
            var application = new MobileApplication(0, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            application.StartActivity(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask));
        }

        /// <summary>
        /// Installs the development build instead: the same app, whose appsettings.json asset says
        /// App:Environment "dev" (its assets are kept in the data folder).
        /// </summary>
        public static void InstallDevelopmentBuild(string data)
        {
            var assets = Path.Combine(data, "dev-build-assets");
            Directory.CreateDirectory(assets);
            var settings = JsonNode.Parse(File.ReadAllText(Settings));
            settings["App"]["Environment"] = "dev";
            File.WriteAllText(Path.Combine(assets, "appsettings.json"), settings.ToJsonString());
            Android.Content.Res.AssetManager.Folder = assets;
        }

        /// <summary>The server address the app is built with (Api:Url of its appsettings.json asset).</summary>
        public static Uri ServerAddress()
        {
            using var settings = JsonDocument.Parse(File.ReadAllText(Settings));
            return new Uri(settings.RootElement.GetProperty("Api").GetProperty("Url").GetString());
        }
    }
}
