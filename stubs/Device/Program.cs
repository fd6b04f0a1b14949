// The console phone: it does Android's part in starting the app and no more. It starts the server
// stand-in (stubs/Backend) at the address the app's appsettings.json asset names, makes the app's main
// thread (the Android stand-in's main looper), creates the application, calls OnCreate and starts the
// launcher activity (InstalledApp.cs); then it reads commands from standard input, one a line, and after
// each waits for the app to settle and prints the screen as text (Screen.cs). What the app asks the phone
// to open (browser, mail, phone, map...), its toasts and the notifications it posts are printed too.
//
//   screen | tap TEXT | type FIELD TEXT | back | answer TEXT | link URL | push JSON | photo [FILE] | wait SECONDS | quit
//   options: --data DIR (the phone's data folder; default a fresh one; reuse it to start again as
//            an installed app), --no-server (use a server already running at the app's address),
//            --dev (the app's development build: App:Environment "dev")
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;
using Plugin.PushNotification;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials.Implementation;
using Xamarin.Forms.Platform.Android;

namespace BraraRen.Device
{
    public static class Program
    {
        private static readonly ConcurrentQueue<string> Events = new();

        public static int Main(string[] args)
        {
            // The phone is set up where the app's customers are: Australian English, Sydney time.
            Environment.SetEnvironmentVariable("TZ", "Australia/Sydney");
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentUICulture =
                System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("en-AU");
            string data = null;
            var useServer = true;
            var developmentBuild = false;
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data" when i + 1 < args.Length:
                        data = Path.GetFullPath(args[++i]);
                        break;
                    case "--no-server":
                        useServer = false;
                        break;
                    case "--dev":
                        developmentBuild = true;
                        break;
                    default:
                        Console.Error.WriteLine("usage: BraraRen.Device [--data DIR] [--no-server] [--dev]");
                        return 2;
                }
            }

            data ??= Path.Combine(Path.GetTempPath(), "brararen-phone-" + Guid.NewGuid().ToString("N")[..8]);
            Directory.CreateDirectory(data);
            DeviceHost.DataFolder = data;
            if (developmentBuild) InstalledApp.InstallDevelopmentBuild(data);
            DeviceHost.OnRequest = request => Events.Enqueue($"[phone opened] {request}");
            VisualElementExtension.ToastShown += (_, toast) => Events.Enqueue($"[toast] {toast.MessageOptions?.Message}");

            Server server = null;
            var phone = new Phone();
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            {
                Console.WriteLine("*** The app has stopped: " + e.ExceptionObject);
                server?.Dispose();
            };
            try
            {
                if (useServer) server = Server.Start(InstalledApp.ServerAddress(), Path.Combine(data, "server.log"), Path.Combine(data, "server-state.json"));
                Console.Error.WriteLine($"device: data folder {data}");
                AppEnvironment(data);

                phone.Start(InstalledApp.Launch);
                phone.WaitIdle();
                if (phone.Crash != null) return Crashed(phone);

                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith('#')) continue;
                    Console.WriteLine("> " + line);
                    var space = line.IndexOf(' ');
                    var command = (space < 0 ? line : line[..space]).ToLowerInvariant();
                    var arg = space < 0 ? "" : line[(space + 1)..].Trim();
                    if (command == "quit") break;
                    try
                    {
                        Do(phone, command, arg);
                    }
                    catch (CommandException e)
                    {
                        Console.WriteLine("(" + e.Message + ")");
                    }
                    phone.WaitIdle();
                    if (phone.Crash != null) return Crashed(phone);
                    Print(phone);
                }

                phone.Run(() => ActivityThread.CurrentActivity?.Finish());
                phone.WaitIdle();
                return phone.Crash != null ? Crashed(phone) : 0;
            }
            catch (Exception e) when (e is not CommandException)
            {
                Console.Error.WriteLine("device: " + e);
                return 1;
            }
            finally
            {
                phone.Stop();
                server?.Dispose();
            }
        }

        private static void Do(Phone phone, string command, string arg)
        {
            switch (command)
            {
                case "screen":
                    return;
                case "tap":
                    phone.Run(() =>
                    {
                        var screen = Screen.Read(Platform.Current);
                        Action tap;
                        try
                        {
                            tap = screen.Tap(Required(arg, "tap TEXT"));
                        }
                        catch (CommandException) when (NotificationTap(arg) is { } notification)
                        {
                            notification();
                            return;
                        }
                        ActivityThread.Touch(tap);
                    });
                    return;
                case "type":
                    phone.Run(() => ActivityThread.Touch(Screen.Read(Platform.Current).Type(Required(arg, "type FIELD TEXT"))));
                    return;
                case "answer":
                    phone.Run(() => ActivityThread.Touch(Screen.Answer(Platform.Current, Required(arg, "answer TEXT"))));
                    return;
                case "back":
                    phone.Run(ActivityThread.PressBack);
                    return;
                case "link":
                    var url = Required(arg, "link URL");
                    if (!Uri.TryCreate(url, UriKind.Absolute, out _)) throw new CommandException($"{url} is not an address");
                    phone.Run(() =>
                    {
                        try
                        {
                            Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url))
                                .AddCategory(Intent.CategoryBrowsable).AddFlags(ActivityFlags.NewTask));
                        }
                        catch (ActivityNotFoundException e)
                        {
                            throw new CommandException(e.Message);
                        }
                    });
                    return;
                case "push":
                    Push(phone, Required(arg, "push JSON"));
                    return;
                case "photo":
                    // The picture the camera takes or the gallery picks when the app next asks; none: the user cancels.
                    if (arg.Length > 0 && !File.Exists(arg)) throw new CommandException($"no picture at {arg}");
                    DeviceHost.MediaPickerFile = arg.Length == 0 ? null : Path.GetFullPath(arg);
                    return;
                case "wait":
                    if (!double.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                        throw new CommandException("wait SECONDS");
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    return;
                default:
                    throw new CommandException($"unknown command \"{command}\" (screen, tap, type, back, answer, link, push, photo, wait, quit)");
            }
        }

        private static string Required(string arg, string usage) =>
            string.IsNullOrWhiteSpace(arg) ? throw new CommandException("usage: " + usage) : arg;

        /// <summary>A notification reaches the phone: the push service hands its data to the app (on its own thread).</summary>
        private static void Push(Phone phone, string json)
        {
            Dictionary<string, object> data;
            try
            {
                using var document = JsonDocument.Parse(json);
                data = document.RootElement.EnumerateObject().ToDictionary(p => p.Name,
                    p => (object)(p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText()));
            }
            catch (Exception e) when (e is JsonException or InvalidOperationException)
            {
                throw new CommandException("push JSON: a JSON object of the notification's data");
            }
            var service = CrossPushNotification.Current as PushNotificationImplementation;
            var worker = new Thread(() =>
            {
                try
                {
                    service.Receive(data);
                }
                catch (Exception e)
                {
                    phone.Fail(e);
                }
            }) { Name = "push" };
            worker.Start();
            worker.Join();
        }

        /// <summary>Tapping a notification in the shade: its intent is sent and (auto-cancel) it goes.</summary>
        private static Action NotificationTap(string text)
        {
            var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            var wanted = text.Trim();
            var posted = manager.GetActiveNotifications().LastOrDefault(n =>
                string.Equals(n.Notification.Extras.GetString(Notification.ExtraTitle)?.Trim(), wanted, StringComparison.OrdinalIgnoreCase)
                || string.Equals(n.Notification.Extras.GetString(Notification.ExtraText)?.Trim(), wanted, StringComparison.OrdinalIgnoreCase));
            if (posted == null) return null;
            return () =>
            {
                if (posted.Notification.Flags.HasFlag(NotificationFlags.AutoCancel)) manager.Cancel(posted.Tag, posted.Id);
                posted.Notification.ContentIntent?.Send();
            };
        }

        private static void Print(Phone phone)
        {
            while (Events.TryDequeue(out var happened)) Console.WriteLine(happened);
            var lines = phone.Run(() =>
            {
                var screen = Screen.Read(Platform.Current).Lines.ToList();
                var manager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
                foreach (var posted in manager.GetActiveNotifications())
                    screen.Add($"[notification] {posted.Notification.Extras.GetString(Notification.ExtraTitle)}: {posted.Notification.Extras.GetString(Notification.ExtraText)}");
                return screen;
            }, appCode: false);
            foreach (var line in lines) Console.WriteLine(line);
            Console.WriteLine();
        }

        private static int Crashed(Phone phone)
        {
            Console.WriteLine("*** The app has stopped: " + phone.Crash);
            return 1;
        }

        /// <summary>
        /// The app's process environment, as Android gives it: its home is its files folder, so the
        /// special folders (MyDocuments, LocalApplicationData, ApplicationData) lie in its data, and
        /// its temporary files go to its cache folder.
        /// </summary>
        private static void AppEnvironment(string data)
        {
            var home = DeviceHost.AppDataDirectory;
            Environment.SetEnvironmentVariable("HOME", home);
            foreach (var xdg in new[] { "XDG_DATA_HOME", "XDG_CONFIG_HOME", "XDG_CACHE_HOME" })
                Environment.SetEnvironmentVariable(xdg, null);
            foreach (var folder in new[] { "Documents", ".local/share", ".config" })
                Directory.CreateDirectory(Path.Combine(home, folder));
            Environment.SetEnvironmentVariable("TMPDIR", DeviceHost.CacheDirectory);
        }
    }
}
