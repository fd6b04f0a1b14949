using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BraraRen.Mobile.Core.Container;
using DryIoc;
using Microsoft.Extensions.Configuration;
using Xamarin.Essentials.Implementation;

namespace BraraRen.Tests.Core;

/// <summary>
/// Core tests set the device's data folder and HOME (where the cache lives): they run alone.
/// </summary>
[CollectionDefinition("core", DisableParallelization = true)]
public class CoreCollection
{
}

/// <summary>
/// The container as the app builds it (ContainerBuilder.Build) on a fresh data folder, with the given
/// settings and the test's platform registrations; disposing it removes the folder and puts HOME and
/// the data folder back.
/// </summary>
public sealed class CoreContainer : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "brararen-core-" + Guid.NewGuid().ToString("N"));
    private readonly string? _home = Environment.GetEnvironmentVariable("HOME");
    private readonly string _dataFolder = DeviceHost.DataFolder;

    public CoreContainer(Dictionary<string, string?>? settings = null, params Action<IContainer, IEnvironment, IConfiguration>[] overrides)
    {
        Directory.CreateDirectory(_folder);
        DeviceHost.DataFolder = _folder;
        Environment.SetEnvironmentVariable("HOME", _folder);

        var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings ?? new()).Build();
        Container = new ContainerBuilder().Build(new AppEnvironment { RuntimePlatform = "Android" }, configuration, new List<Assembly>(), new(overrides));
    }

    public IContainer Container { get; }

    public T Resolve<T>() => Container.Resolve<T>();

    public void Dispose()
    {
        Container.Dispose();
        Environment.SetEnvironmentVariable("HOME", _home);
        DeviceHost.DataFolder = _dataFolder;
        try { Directory.Delete(_folder, true); } catch (IOException) { }
    }
}
