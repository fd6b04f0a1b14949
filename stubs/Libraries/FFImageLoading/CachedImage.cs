// Stand-in for FFImageLoading (FFImageLoading.Forms and its core; not served): CachedImage, an Image
// that loads its source itself and raises Success with the image's size; EmbeddedResourceImageSource
// (a stream source over an assembly's manifest resource); ImageService.Instance, whose LoadUrl(url)
// .PreloadAsync() downloads into a memory cache that CachedImage reads, and whose
// InvalidateCacheEntryAsync drops entries; and StringExtensions.ToSanitizedKey. Downloads go through
// Xamarin.Forms' platform (Device.PlatformServices.GetStreamAsync), as Xamarin.Forms' own images do.
// The app sets no transformations, so there are none here.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty FadeAnimationForCachedImagesProperty = BindableProperty.Create(
            nameof(FadeAnimationForCachedImages), typeof(bool?), typeof(CachedImage));

        private CancellationTokenSource _loading;

        /// <summary>Raised, possibly off the main thread, when the current source has loaded.</summary>
        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        /// <summary>Whether an image coming from the cache fades in too.</summary>
        public bool? FadeAnimationForCachedImages
        {
            get => (bool?)GetValue(FadeAnimationForCachedImagesProperty);
            set => SetValue(FadeAnimationForCachedImagesProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName) Load(Source);
        }

        /// <summary>Loads the new source in the background; a newer source cancels an older load.</summary>
        private void Load(ImageSource source)
        {
            var cts = new CancellationTokenSource();
            Interlocked.Exchange(ref _loading, cts)?.Cancel();
            if (source is null || source.IsEmpty) return;

            Task.Run(async () =>
            {
                try
                {
                    var bytes = await ImageService.Instance.GetBytesAsync(source, cts.Token).ConfigureAwait(false);
                    if (bytes is null || cts.IsCancellationRequested) return;
                    var (width, height) = ImageSize.Of(bytes);
                    if (width <= 0 || height <= 0) return;
                    var information = new ImageInformation
                    {
                        CurrentWidth = width, CurrentHeight = height,
                    };
                    Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(information));
                }
                catch (Exception)
                {
                    // A source that cannot be read shows nothing, as a failed load does.
                }
            });
        }
    }

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation) => ImageInformation = imageInformation;

            public ImageInformation ImageInformation { get; }
        }
    }

    /// <summary>
    /// An image in an assembly's manifest resources, named by a "resource://Resource.Name.png" URI
    /// (optionally "?assembly=AssemblyName"; otherwise every loaded assembly is searched).
    /// </summary>
    public class EmbeddedResourceImageSource : StreamImageSource
    {
        public EmbeddedResourceImageSource(Uri uri)
        {
            Uri = uri;
            Stream = _ => Task.FromResult(Open(uri));
        }

        public Uri Uri { get; }

        private static Stream Open(Uri uri)
        {
            var text = uri.OriginalString;
            var scheme = text.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0) text = text.Substring(scheme + 3);
            string assemblyName = null;
            var query = text.IndexOf('?');
            if (query >= 0)
            {
                assemblyName = text.Substring(query + 1).Split('&')
                    .Select(p => p.Split('=')).FirstOrDefault(p => p.Length == 2 && p[0] == "assembly")?[1];
                text = text.Substring(0, query);
            }

            var name = text.TrimEnd('/');
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && (assemblyName is null || a.GetName().Name == assemblyName));
            foreach (var assembly in assemblies)
            {
                if (assembly.GetManifestResourceNames().Contains(name))
                    return assembly.GetManifestResourceStream(name);
            }

            return null;
        }
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        private readonly ConcurrentDictionary<string, byte[]> _memory = new();

        public static ImageService Instance { get; } = new();

        public TaskParameter LoadUrl(string url) => new(this, url);

        /// <summary>Drops the cached image of the key (every cache here is the memory cache);
        /// with removeSimilar also those whose key starts with it.</summary>
        public Task InvalidateCacheEntryAsync(string key, CacheType cacheType, bool removeSimilar = false)
        {
            foreach (var cached in _memory.Keys.Where(k => k == key || (removeSimilar && k.StartsWith(key, StringComparison.Ordinal))))
                _memory.TryRemove(cached, out _);
            return Task.CompletedTask;
        }

        /// <summary>The bytes of an image at a URL, from the cache or downloaded into it.</summary>
        internal async Task<byte[]> GetUrlAsync(string url, CancellationToken token)
        {
            if (_memory.TryGetValue(url, out var cached)) return cached;
            var platform = Device.PlatformServices
                ?? throw new InvalidOperationException("Xamarin.Forms has no platform to download with.");
            using var stream = await platform.GetStreamAsync(new Uri(url), token).ConfigureAwait(false);
            if (stream is null) return null;
            var bytes = await ReadAllAsync(stream, token).ConfigureAwait(false);
            _memory[url] = bytes;
            return bytes;
        }

        internal async Task<byte[]> GetBytesAsync(ImageSource source, CancellationToken token)
        {
            switch (source)
            {
                case UriImageSource uri:
                    return await GetUrlAsync(uri.Uri.AbsoluteUri, token).ConfigureAwait(false);
                case FileImageSource file:
                    return File.Exists(file.File) ? await File.ReadAllBytesAsync(file.File, token).ConfigureAwait(false) : null;
                case StreamImageSource { Stream: { } open }:
                    var stream = await open(token).ConfigureAwait(false);
                    if (stream is null) return null;
                    var start = stream.CanSeek ? stream.Position : 0;
                    var bytes = await ReadAllAsync(stream, token).ConfigureAwait(false);
                    // The same stream may be handed out again (FromStream(() => stream)).
                    if (stream.CanSeek) stream.Position = start;
                    return bytes;
                default:
                    return null;
            }
        }

        private static async Task<byte[]> ReadAllAsync(Stream stream, CancellationToken token)
        {
            using var copy = new MemoryStream();
            await stream.CopyToAsync(copy, token).ConfigureAwait(false);
            return copy.ToArray();
        }
    }

    /// <summary>A load request made by ImageService.LoadUrl.</summary>
    public class TaskParameter
    {
        private readonly ImageService _service;
        private readonly string _url;

        internal TaskParameter(ImageService service, string url)
        {
            _service = service;
            _url = url;
        }

        /// <summary>Downloads the image into the cache without showing it.</summary>
        public Task PreloadAsync() => _service.GetUrlAsync(_url, CancellationToken.None);
    }

    public static class StringExtensions
    {
        /// <summary>The text with every character that is not a letter, digit, '-', '_' or '.'
        /// replaced by '_', so it can name a cache file.</summary>
        public static string ToSanitizedKey(this string key)
        {
            var result = new StringBuilder(key.Length);
            foreach (var c in key)
                result.Append(char.IsLetterOrDigit(c) || c is '-' or '_' or '.' ? c : '_');
            return result.ToString();
        }
    }

    /// <summary>Reads the pixel size from a PNG, GIF, BMP or JPEG header.</summary>
    internal static class ImageSize
    {
        internal static (int Width, int Height) Of(byte[] b)
        {
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return (BigEndian(b, 16, 4), BigEndian(b, 20, 4));
            if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
                return (b[6] | b[7] << 8, b[8] | b[9] << 8);
            if (b.Length >= 26 && b[0] == 'B' && b[1] == 'M')
                return (BitConverter.ToInt32(b, 18), Math.Abs(BitConverter.ToInt32(b, 22)));
            if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < b.Length && b[i] == 0xFF)
                {
                    var marker = b[i + 1];
                    var isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (isFrame) return (BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
                    i += 2 + BigEndian(b, i + 2, 2);
                }
            }

            return (0, 0);
        }

        private static int BigEndian(byte[] b, int at, int count)
        {
            var value = 0;
            for (var i = 0; i < count; i++) value = value << 8 | b[at + i];
            return value;
        }
    }
}

namespace FFImageLoading.Work
{
    public class ImageInformation
    {
        public int CurrentWidth { get; set; }

        public int CurrentHeight { get; set; }
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
    }
}

namespace FFImageLoading.Helpers
{
    /// <summary>Keeps this imported namespace in existence; nothing in it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace FFImageLoading.Extensions
{
    /// <summary>Keeps this imported namespace in existence; nothing in it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
