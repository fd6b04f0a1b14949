using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

namespace BraraRen.Device
{
    /// <summary>
    /// The server stand-in (stubs/Backend), run as its own process at the app's address for as long as
    /// the device runs; its output goes to a log file in the data folder.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private readonly Process _process;

        private Server(Process process) => _process = process;

        /// <summary>Starts the server, which keeps its state in the phone's data folder (so an installed app finds its account again) and ends with the device.</summary>
        public static Server Start(Uri address, string logFile, string stateFile)
        {
            if (Listening(address))
                throw new InvalidOperationException($"something already listens at {address} (another device or server?); --no-server uses it");

            string Meta(string key) => typeof(Server).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == key).Value;
            // The server is built beside its project (the device's project reference builds it): its
            // program is the assembly with a runtimeconfig there.
            var projectDir = Meta("BackendProjectDir");
            var project = Directory.GetFiles(projectDir, "*.csproj").Single();
            var output = Path.Combine(projectDir, "bin", Meta("Configuration"), "net10.0");
            var config = Directory.Exists(output) ? Directory.GetFiles(output, "*.runtimeconfig.json").FirstOrDefault() : null;
            var dll = config == null ? null : config[..^".runtimeconfig.json".Length] + ".dll";
            var info = dll != null && File.Exists(dll)
                ? new ProcessStartInfo("dotnet") { ArgumentList = { dll, "--urls", address.GetLeftPart(UriPartial.Authority) } }
                : new ProcessStartInfo("dotnet") { ArgumentList = { "run", "--project", project, "--no-build", "-c", Meta("Configuration"), "--", "--urls", address.GetLeftPart(UriPartial.Authority) } };
            foreach (var arg in new[] { "--Backend:State", stateFile, "--Backend:Parent", Environment.ProcessId.ToString() }) info.ArgumentList.Add(arg);
            info.RedirectStandardOutput = info.RedirectStandardError = true;
            info.RedirectStandardInput = true;
            info.WorkingDirectory = projectDir;

            var log = new StreamWriter(logFile) { AutoFlush = true };
            var process = Process.Start(info) ?? throw new InvalidOperationException("the server did not start");
            DataReceivedEventHandler write = (_, e) => { if (e.Data != null) lock (log) log.WriteLine(e.Data); };
            process.OutputDataReceived += write;
            process.ErrorDataReceived += write;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            var server = new Server(process);
            var waited = Stopwatch.StartNew();
            while (!Listening(address))
            {
                if (process.HasExited || waited.Elapsed > TimeSpan.FromSeconds(60))
                {
                    server.Dispose();
                    throw new InvalidOperationException($"the server did not come up at {address} (see {logFile})");
                }
                Thread.Sleep(100);
            }
            return server;
        }

        private static bool Listening(Uri address)
        {
            try
            {
                using var client = new TcpClient();
                return client.ConnectAsync(address.Host, address.Port).Wait(TimeSpan.FromMilliseconds(500)) && client.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited) _process.Kill(entireProcessTree: true);
                _process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
