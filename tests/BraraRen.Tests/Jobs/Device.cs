using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace BraraRen.Tests.Jobs;

/// <summary>Device runs share the server's port: tests that start the device go in this collection.</summary>
[CollectionDefinition("device", DisableParallelization = true)]
public class DeviceCollection
{
}

/// <summary>
/// Runs the console phone (stubs/Device, built beside this project; BRARAREN_DEVICE_DIR names another
/// copy of it) with a script of commands and returns what it printed.
/// </summary>
public static class Device
{
    /// <summary>A new customer signs in and completes onboarding, ending on the tab host (after the dashboard's What's New, closed on its last feature).</summary>
    public const string SignUp =
        "tap Get Started\ntap Continue\ntype Mobile Number 0412345678\n" +
        "tap I consent to the collection and use of my transactions (including medicines purchased and other health information) as detailed in the Privacy Policy.\n" +
        "tap Continue\ntap Yes, I prefer generic brands\ntap Continue\ntype Postcode / Suburb Newtown\ntap Newtown NSW 2042\n" +
        "tap Pharmacy Newtown · < 0 km · Click & Collect and Delivery Available\ntap Continue\nwait 3\ntap Continue\n" +
        "type Please select a PIN to secure your app 1357\ntap Set PIN\ntap Continue\ntap arrow-right\n";

    /// <summary>The device copy the tests run.</summary>
    private static string Dir()
    {
        var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var root = bin;
        while (!File.Exists(Path.Combine(root.FullName, "BraraRen.sln"))) root = root.Parent;
        return Environment.GetEnvironmentVariable("BRARAREN_DEVICE_DIR") ?? Path.Combine(root.FullName, "stubs", "Device", "bin", bin.Parent.Name, bin.Name);
    }

    /// <summary>The address of the server the device starts (the app's Api:Url), e.g. to play the pharmacy's side.</summary>
    public static string ServerUrl =>
        JsonDocument.Parse(File.ReadAllText(Path.Combine(Dir(), "Assets", "appsettings.json"))).RootElement.GetProperty("Api").GetProperty("Url").GetString();

    /// <summary>A new data folder path (not yet created) under the temp folder, for a phone of its own.</summary>
    public static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "brararen-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Runs the commands (a quit is added) on a fresh data folder, or on the one given; onLine sees each
    /// printed line as it comes (the device echoes a command as "> command" before it runs it); a
    /// development build is the app with App:Environment "dev" (the device's --dev).
    /// </summary>
    public static string Run(string commands, string data = null, Action<string> onLine = null, bool developmentBuild = false)
    {
        var dir = Dir();
        var fresh = data == null;
        data ??= NewDataFolder();
        try
        {
            var info = new ProcessStartInfo("dotnet") { ArgumentList = { Path.Combine(dir, "BraraRen.Device.dll"), "--data", data }, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            if (developmentBuild) info.ArgumentList.Add("--dev");
            using var process = Process.Start(info)!;
            var errors = process.StandardError.ReadToEndAsync();
            var output = Task.Run(() =>
            {
                var all = new StringBuilder();
                for (string line; (line = process.StandardOutput.ReadLine()) != null;)
                {
                    all.Append(line).Append('\n');
                    onLine?.Invoke(line);
                }
                return all.ToString();
            });
            process.StandardInput.Write(commands + "quit\n");
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(TimeSpan.FromMinutes(3)), "the device did not finish");
            Assert.True(process.ExitCode == 0, $"the device stopped with {process.ExitCode}: {errors.Result}\n{output.Result}");
            return output.Result;
        }
        finally
        {
            if (fresh && Directory.Exists(data)) Directory.Delete(data, true);
        }
    }

    /// <summary>What the device printed after the last command before quit.</summary>
    public static string LastScreen(string output)
    {
        var end = output.LastIndexOf("> quit", StringComparison.Ordinal);
        var start = output.LastIndexOf("\n> ", end - 1, StringComparison.Ordinal);
        return output[(start + 1)..end];
    }

    /// <summary>The screen printed after the command (the nth time it was given).</summary>
    public static string After(string output, string command, int nth = 1)
    {
        var start = -1;
        for (var i = 0; i < nth; i++) start = output.IndexOf("> " + command + "\n", start + 1, StringComparison.Ordinal);
        Assert.True(start >= 0, $"no \"{command}\" in:\n{output}");
        var end = output.IndexOf("\n> ", start + 1, StringComparison.Ordinal);
        return output[start..(end < 0 ? output.Length : end)];
    }
}
