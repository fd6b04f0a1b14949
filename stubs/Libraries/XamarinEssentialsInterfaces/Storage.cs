// Stand-in for Xamarin.Essentials.Implementation's FileSystem, SecureStorage and VersionTracking:
// folders under the device's data folder, key/value stores kept as JSON files there (shared_prefs, as
// Android keeps preferences) so a second start finds them, and the version trail kept in preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    /// <summary>A string key/value store saved to one JSON file after every change.</summary>
    internal sealed class FileStore
    {
        private static readonly Dictionary<string, FileStore> Open = new();
        private readonly string _path;
        private readonly Dictionary<string, string> _values;

        private FileStore(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new()
                : new();
        }

        /// <summary>The store of that name in the current data folder; every caller shares one instance.</summary>
        public static FileStore Named(string name)
        {
            var path = Path.Combine(DeviceHost.PreferencesDirectory, name + ".json");
            lock (Open)
            {
                if (!Open.TryGetValue(path, out var store))
                    Open[path] = store = new FileStore(path);
                return store;
            }
        }

        public string Get(string key)
        {
            lock (_values) return _values.TryGetValue(key, out var v) ? v : null;
        }

        public void Set(string key, string value)
        {
            lock (_values) { _values[key] = value; Save(); }
        }

        public bool Remove(string key)
        {
            lock (_values) { var removed = _values.Remove(key); if (removed) Save(); return removed; }
        }

        public void Clear()
        {
            lock (_values) { _values.Clear(); Save(); }
        }

        private void Save()
        {
            var temp = _path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_values));
            File.Move(temp, _path, overwrite: true);
        }
    }

    public class FileSystemImplementation : IFileSystem
    {
        public string AppDataDirectory => DeviceHost.AppDataDirectory;
        public string CacheDirectory => DeviceHost.CacheDirectory;
    }

    public class SecureStorageImplementation : ISecureStorage
    {
        private static FileStore Store => FileStore.Named("xamarin.essentials.securestorage");

        public Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key)) throw new ArgumentNullException(nameof(key));
            return Task.FromResult(Store.Get(key));
        }

        public Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key)) throw new ArgumentNullException(nameof(key));
            if (value == null) throw new ArgumentNullException(nameof(value));
            Store.Set(key, value);
            return Task.CompletedTask;
        }

        public bool Remove(string key) => Store.Remove(key);

        public void RemoveAll() => Store.Clear();
    }

    /// <summary>
    /// The versions and builds this install has run are kept in preferences; the first Track (or read)
    /// of a process compares them with the current ones, as Xamarin.Essentials does.
    /// </summary>
    public class VersionTrackingImplementation : IVersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";
        private const string BuildsKey = "VersionTracking.Builds";
        private static readonly object Gate = new();
        private static string _trackedStore;
        private static bool _isFirstLaunchEver;

        public void Track() => Init();

        public bool IsFirstLaunchEver
        {
            get { Init(); return _isFirstLaunchEver; }
        }

        private static void Init()
        {
            var prefs = FileStore.Named("xamarin.essentials.versiontracking");
            lock (Gate)
            {
                if (_trackedStore == DeviceHost.DataFolder) return;
                _trackedStore = DeviceHost.DataFolder;

                var versions = prefs.Get(VersionsKey);
                var builds = prefs.Get(BuildsKey);
                _isFirstLaunchEver = versions == null || builds == null;

                prefs.Set(VersionsKey, Append(versions, DeviceHost.AppVersion));
                prefs.Set(BuildsKey, Append(builds, DeviceHost.AppBuild));
            }
        }

        private static string Append(string trail, string current)
        {
            var items = (trail ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
            items.Remove(current);
            items.Add(current);
            return string.Join("|", items);
        }
    }
}
