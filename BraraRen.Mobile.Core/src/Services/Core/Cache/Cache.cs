/*
 * Wraps an encrypted SQLite blob cache with task-returning helpers that log timings and treat read
 * failures as misses. Reads probe an entry's creation time before fetching it. FetchAndCache runs
 * a getter, with an optional fallback, through the background task runner, then stores and returns
 * the value. GetAndFetch reads the cached value and then tries a refresh.
 * DeleteBackingFileAndReinitialise closes the connection, removes the database file and re-runs
 * the base class's private initialisation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Background;
using BraraRen.Mobile.Core.Services.Core.EncryptionProvider;
using ReactiveMarbles.CacheDatabase.Core;
using ReactiveMarbles.CacheDatabase.EncryptedSqlite3;
using Serilog;
using SQLite;

namespace BraraRen.Mobile.Core.Services.Core.Cache
{
    public class Cache : EncryptedSqliteBlobCache, ICache
    {
        /// <summary>
        /// Runs for the instance's lifetime; durations come from subtracting two Elapsed readings,
        /// so no call ever resets it.
        /// </summary>
        protected readonly Stopwatch Stopwatch;
        protected readonly IBackgroundSafeTaskRunner BackgroundSafeTaskRunner;
        protected readonly ILogger Logger;
        /// <summary>
        /// Resolved on each access, creating the documents folder if needed;
        /// DeleteBackingFileAndReinitialise deletes this same file.
        /// </summary>
        public static string CachePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), "cache-data.db");
        string ICache.CachePath => CachePath;

        /// <summary>
        /// Opens (or creates) the database at CachePath, encrypted with the app's key.
        /// </summary>
        public Cache(Lazy<ILogger> loggerFactory, IBackgroundSafeTaskRunner backgroundSafeTaskRunner, IMobileEncryptionProvider encryptionProvider)
            : base(CachePath, encryptionProvider.KeyAsString)
        {
            Stopwatch = Stopwatch.StartNew();
            BackgroundSafeTaskRunner = backgroundSafeTaskRunner;
            Logger = loggerFactory.Value.ForContext<Cache>();
        }

        public async Task<T> GetOrDefault<T>(string key, T def = default)
        {
            try
            {
                // Serves only as an existence probe: any exception here counts as a miss and
                // returns def without attempting the read.
                await GetCreatedAt(key);
            }
            catch
            {
                Logger.Information($"Cache miss for '{key}'.");
                return def;
            }

            try
            {
                var time = Stopwatch.Elapsed;
                var result = await GetObject<T>(key);
                Logger.Information(
                    $"Get for '{key}' took {Stopwatch.Elapsed - time}");
                return result;
            }
            catch (KeyNotFoundException ex)
            {
                // Handles a key that passed the probe but is not found on read; other exceptions
                // from GetObject still reach the caller.
                Logger.Debug(ex, "Key {Key} not found", key);
                return def;
            }
        }

        public async Task<T> FetchAndCache<T>(
            string key,
            Func<Task<T>> getter,
            Func<Task<T>>? onErrorOrReturnNullToThrow = null,
            bool throwOnFailure = true,
            CancellationToken cancellationToken = default)
        {
            // The getter, the fallback and the insert all run inside the runner, so a failure in
            // any of them ends up in the outcome instead of escaping here.
            var outcome = await BackgroundSafeTaskRunner.RunBackgroundSafeTask(async () =>
            {
                var sw = Stopwatch.StartNew();
                var result = default(T)!;
                try
                {
                    result = await getter().ConfigureAwait(false);
                    // Checked only after the getter finishes; a cancellation raised here goes to
                    // the catch below, so a fallback still runs if one is given.
                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch(Exception ex)
                {
                    if (onErrorOrReturnNullToThrow != null)
                    {
                        Logger.Warning(ex, "Falling back to onError for key '{Key}'", key);
                        result = await onErrorOrReturnNullToThrow();
                        // A null fallback means give up, and the getter's original exception is
                        // rethrown. For example, if the getter throws and the fallback returns 5,
                        // then 5 is cached and returned; if the fallback returns null, the
                        // getter's exception propagates.
                        if (result == null)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
                Logger.Information("Fetch for '{Key}' took {Elapsed}.", key, sw.Elapsed);
                sw.Restart();
                // Caches whichever value was obtained, fetched or fallback, before returning it.
                await this.InsertObject(key, result).ToTask(cancellationToken)
                    .ConfigureAwait(false);
                Logger.Information("Insert cache for '{Key}' took {Elapsed}.", key, sw.Elapsed);
                return result;
            }, $"fetch-and-cache-{key}");
            
            if (outcome.Success)
            {
                return outcome.Result;
            }
            
            Logger.Error(outcome.Exception!, "Error when attempting to fetch-and-cache '{Key}'", key);
            // If throwOnFailure is false, the caller gets default(T) after the error is logged,
            // for example null for a reference type or 0 for int.
            if (throwOnFailure)
                throw outcome.Exception!;
            return await Task.FromResult(default(T)!);
        }

        public async Task<IList<string>> GetAllKeys() =>
            await base.GetAllKeys().ToList();

        Task<DateTimeOffset?> ICache.GetCreatedAt(string key) =>
            GetCreatedAt(key).ToTask();

        Task ICache.InvalidateAll() =>
            base.InvalidateAll().ToTask();

        public Task Invalidate(string key) =>
            base.Invalidate(key).ToTask();

        public Task Invalidate(string[] keys) =>
            base.Invalidate(keys).ToTask();

        /// <summary>
        /// Reads the stored bytes straight from the CacheEntry table without deserialising them;
        /// any failure yields null.
        /// </summary>
        public async Task<byte[]?> GetOrDefault(string key)
        {
            try
            {
                var result = await Connection
                    .GetAsync<CacheEntry>(key)
                    .ConfigureAwait(false);
                return result?.Value;
            }
            catch (Exception _)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the fresh value when the fetch succeeds. Otherwise it returns the previously
        /// cached value, or default(T) if there was none; fetch errors are only logged.
        /// </summary>
        public async Task<T> GetAndFetch<T>(
            string key,
            Func<Task<T>> fetch,
            TimeSpan timeoutAfter = default)
        {
            var result = await GetOrDefault<T>(key);
            try
            {
                // With its defaults, FetchAndCache throws on failure, and this catch turns that
                // into keeping the cached result.
                result = await FetchAndCache(key, fetch);
            }
            catch (Exception ex)
            {
                Logger.Information(ex.Message);
            }

            return result;
        }

        public async Task Insert<T>(string key, T obj)
        {
            var time = Stopwatch.Elapsed;
            await this.InsertObject(key, obj);
            Logger.Information($"Insert cache for '{key}' took {Stopwatch.Elapsed - time}.");
        }

        /// <summary>
        /// Each step logs its own failure and continues, so a failed close or delete still goes on
        /// to reinitialise; only a failure in that last step returns false.
        /// </summary>
        public async Task<bool> DeleteBackingFileAndReinitialise()
        {
            try
            {
                await Connection.CloseAsync();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "When closing connection");
            }

            try
            {
                File.Delete(CachePath);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "When deleting database file");
            }

            try
            {
                // Finds the private _initialized field and the private Initialize method by name
                // on the runtime type's base. If either is missing, the null-forgiving access
                // below throws, and that exception is caught here.
                var field = GetType()
                    .BaseType!
                    .GetField("_initialized",
                        BindingFlags.NonPublic | BindingFlags.Instance);
                var method = GetType()
                    .BaseType!
                    .GetMethod("Initialize",
                        BindingFlags.NonPublic | BindingFlags.Instance);
                field!.SetValue(this, method!.Invoke(this, null));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "When resetting initialization method");
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Row shape mapped by sqlite-net attributes: Id is the unique primary key, ExpiresAt and
    /// TypeName are indexed, and Value holds the stored bytes.
    /// </summary>
    public class CacheEntry
    {
        [PrimaryKey, Unique]
        public string Id { get; set; } = null!;

        public DateTimeOffset CreatedAt { get; set; }

        [Indexed]
        public DateTimeOffset? ExpiresAt { get; set; }

        [Indexed]
        public string TypeName { get; set; } = null!;

        public byte[] Value { get; set; } = new byte[0];
    }
}
