/*
 * Saves and reads typed values in platform secure storage as JSON text. The async methods do the
 * work, and blocking wrappers run them on the thread pool and wait for the result.
 */
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Extensions
{
    public static class SecureStorageExtensions
    {
        public static async Task<T> GetOrDefault<T>(this ISecureStorage secureStorage, string key)
        {
            var json = await secureStorage.GetAsync(key);
            // Null or blank stored text gives default(T) without parsing; any other text must be
            // valid JSON for T, otherwise deserialization throws.
            return !string.IsNullOrWhiteSpace(json) ? JsonSerializer.Deserialize<T>(json) : default;
        }

        /// <summary>
        /// Applies only when writing; reads use the serializer's default options.
        /// </summary>
        private static JsonSerializerOptions DefaultOptions = new JsonSerializerOptions
        {
            WriteIndented = true
        };

        public static async Task Set<T>(this ISecureStorage secureStorage, string key, T obj)
        {
            var json = JsonSerializer.Serialize(obj, DefaultOptions);
            await secureStorage.SetAsync(key, json);
        }
        
        public static T GetOrDefaultSync<T>(this ISecureStorage secureStorage, string key)
        {
            // Blocks the calling thread until the read completes; a failure surfaces wrapped in an
            // AggregateException.
            return Task.Run(async () => await secureStorage.GetOrDefault<T>(key)).Result;
        }
        
        /// <summary>
        /// Returns obj unchanged so the call can be used inline, for example in an assignment.
        /// </summary>
        public static T SetSync<T>(this ISecureStorage secureStorage, string key, T obj)
        {
            Task.Run(async () => await secureStorage.Set(key, obj)).Wait();
            return obj;
        }
    }
}
