namespace BraraRen.Mobile.Core.Services.Core.Cache;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Describes a cache.
/// </summary>
public interface ICache
{
    /// <summary>
    /// Returns def when the key is absent.
    /// </summary>
    Task<T?> GetOrDefault<T>(string key, T? def = default);

    /// <summary>
    /// Stores obj under key.
    /// </summary>
    Task Insert<T>(string key, T obj);

    /// <summary>
    /// Returns the cached value or the fetched one; the default timeoutAfter is TimeSpan.Zero.
    /// </summary>
    Task<T> GetAndFetch<T>(string key, Func<Task<T>> fetch, TimeSpan timeoutAfter = default);

    /// <summary>
    /// Runs getter and caches the result. On failure, onError may supply a fallback, and
    /// throwOnFailure decides whether the error propagates.
    /// </summary>
    Task<T> FetchAndCache<T>(
        string key,
        Func<Task<T>> getter,
        Func<Task<T>>? onError = null,
        bool throwOnFailure = true,
        CancellationToken canceller = default);

    /// <summary>
    /// Lists every key currently in the cache.
    /// </summary>
    Task<IList<string>> GetAllKeys();

    /// <summary>
    /// Returns the time the entry was stored, or null when there is none.
    /// </summary>
    Task<DateTimeOffset?> GetCreatedAt(string key);

    /// <summary>
    /// Invalidates the entire cache.
    /// </summary>
    /// <returns>A task.</returns>
    Task InvalidateAll();

    /// <summary>
    /// Raw byte form of the lookup; returns null when the key is absent.
    /// </summary>
    Task<byte[]?> GetOrDefault(string key);

    /// <summary>
    /// <para>Invalidates a single cache key.</para>
    /// </summary>
    /// <param name="key">The cache key.</param>
    Task Invalidate(string key);

    /// <summary>
    /// Overload that invalidates several keys in one call.
    /// </summary>
    Task Invalidate(string[] keys);

    /// <summary>
    /// Path of the backing file that DeleteBackingFileAndReinitialise removes.
    /// </summary>
    string CachePath { get; }

    /// <summary>
    /// <para>This method deletes the underlying cache file (<see cref="CachePath" />) and reinitializes in the hopes that the error goes away.</para>
    /// </summary>
    Task<bool> DeleteBackingFileAndReinitialise();
}
