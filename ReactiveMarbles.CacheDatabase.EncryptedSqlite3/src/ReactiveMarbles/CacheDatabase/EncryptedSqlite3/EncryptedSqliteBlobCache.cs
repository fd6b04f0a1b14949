using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ReactiveMarbles.CacheDatabase.Core;
using SQLite;

namespace ReactiveMarbles.CacheDatabase.EncryptedSqlite3
{
    /// <summary>
    /// A key/value cache kept as <see cref="CacheEntry"/> rows in an SQLite file encrypted with a
    /// password (SQLite3 Multiple Ciphers). Values go through <see cref="CoreRegistrations.Serializer"/>;
    /// an entry past its ExpiresAt reads as missing.
    /// </summary>
    public class EncryptedSqliteBlobCache
    {
        private IObservable<Unit> _initialized;

        static EncryptedSqliteBlobCache()
        {
            // sqlite-net's static constructor installs the plain e_sqlite3 provider, which ignores
            // the key; run it first, then let the SQLite3MC bundle install its cipher provider.
            RuntimeHelpers.RunClassConstructor(typeof(SQLiteConnection).TypeHandle);
            SQLitePCL.Batteries_V2.Init();
        }

        public EncryptedSqliteBlobCache(string databaseFile, string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentException("A password is required to encrypt the cache.", nameof(password));
            }

            Connection = new SQLiteAsyncConnection(new SQLiteConnectionString(databaseFile, true, key: password));
            _initialized = Initialize();
        }

        /// <summary>
        /// Gets the connection to the encrypted file.
        /// </summary>
        protected SQLiteAsyncConnection Connection { get; }

        public IObservable<T?> GetObject<T>(string key) =>
            Run(async () =>
            {
                var entry = await FindLive(key).ConfigureAwait(false)
                    ?? throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
                return Serializer.Deserialize<T>(entry.Value ?? Array.Empty<byte>());
            });

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null) =>
            Run(async () =>
            {
                var entry = new CacheEntry
                {
                    Id = key,
                    CreatedAt = DateTimeOffset.UtcNow,
                    ExpiresAt = absoluteExpiration,
                    TypeName = typeof(T).FullName,
                    Value = Serializer.Serialize(value),
                };
                await Connection.InsertOrReplaceAsync(entry).ConfigureAwait(false);
                return Unit.Default;
            });

        /// <summary>
        /// Emits null when the key has no live entry.
        /// </summary>
        public IObservable<DateTimeOffset?> GetCreatedAt(string key) =>
            Run(async () => (await FindLive(key).ConfigureAwait(false))?.CreatedAt);

        public IObservable<string> GetAllKeys() =>
            Run(() => Connection.QueryScalarsAsync<string>(
                    "SELECT Id FROM CacheEntry WHERE ExpiresAt IS NULL OR ExpiresAt > ?",
                    DateTimeOffset.UtcNow.UtcTicks))
                .SelectMany(keys => keys);

        public IObservable<Unit> Invalidate(string key) =>
            Run(async () =>
            {
                await Connection.DeleteAsync<CacheEntry>(key).ConfigureAwait(false);
                return Unit.Default;
            });

        public IObservable<Unit> Invalidate(IEnumerable<string> keys) =>
            Run(async () =>
            {
                await Connection.RunInTransactionAsync(db =>
                {
                    foreach (var key in keys)
                    {
                        db.Delete<CacheEntry>(key);
                    }
                }).ConfigureAwait(false);
                return Unit.Default;
            });

        public IObservable<Unit> InvalidateAll() =>
            Run(async () =>
            {
                await Connection.DeleteAllAsync<CacheEntry>().ConfigureAwait(false);
                return Unit.Default;
            });

        private static ISerializer Serializer =>
            CoreRegistrations.Serializer
            ?? throw new InvalidOperationException("CoreRegistrations.Serializer is not set.");

        /// <summary>
        /// Creates the table on first use; a wrong password fails here ("file is not a database").
        /// Cache re-runs this through reflection after it deletes the file.
        /// </summary>
        private IObservable<Unit> Initialize() =>
            Observable.FromAsync(async () =>
            {
                await Connection.CreateTableAsync<CacheEntry>().ConfigureAwait(false);
                return Unit.Default;
            }).PublishLast().AutoConnect();

        /// <summary>
        /// Starts the operation at once (after initialisation) and replays its outcome.
        /// </summary>
        private IObservable<TResult> Run<TResult>(Func<Task<TResult>> operation)
        {
            var initialized = _initialized;

            async Task<TResult> RunAsync()
            {
                await initialized;
                return await operation().ConfigureAwait(false);
            }

            return RunAsync().ToObservable();
        }

        private async Task<CacheEntry?> FindLive(string key)
        {
            var entry = await Connection.FindAsync<CacheEntry>(key).ConfigureAwait(false);
            return entry == null || entry.ExpiresAt <= DateTimeOffset.UtcNow ? null : entry;
        }
    }
}
