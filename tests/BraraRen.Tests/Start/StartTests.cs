using System;
using System.Diagnostics;
using System.IO;

namespace BraraRen.Tests.Start;

/// <summary>Device runs share the server's port: tests that start the device go in this collection.</summary>
[CollectionDefinition("device", DisableParallelization = true)]
public class DeviceCollection
{
}

[Collection("device")]
public class StartTests
{
    /// <summary>Runs the console phone (stubs/Device, built beside this project) on a fresh data folder.</summary>
    public static string RunDevice(string commands)
    {
        var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var root = bin;
        while (!File.Exists(Path.Combine(root.FullName, "BraraRen.sln"))) root = root.Parent;
        var device = Path.Combine(root.FullName, "stubs", "Device", "bin", bin.Parent.Name, bin.Name, "BraraRen.Device.dll");
        var data = Path.Combine(Path.GetTempPath(), "brararen-test-" + Guid.NewGuid().ToString("N"));
        try
        {
            var info = new ProcessStartInfo("dotnet") { ArgumentList = { device, "--data", data }, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            using var process = Process.Start(info)!;
            var errors = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(commands);
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            Assert.True(process.WaitForExit(TimeSpan.FromMinutes(3)), "the device did not finish");
            Assert.True(process.ExitCode == 0, $"the device stopped with {process.ExitCode}: {errors.Result}\n{output.Result}");
            return output.Result;
        }
        finally
        {
            if (Directory.Exists(data)) Directory.Delete(data, true);
        }
    }

    [Fact]
    public void A_new_install_opens_on_the_first_launch_page()
    {
        var screen = RunDevice("screen\nquit\n");

        Assert.Contains("== FirstLaunchPage", screen);
        Assert.Contains("[Get Started]", screen);
    }
}
