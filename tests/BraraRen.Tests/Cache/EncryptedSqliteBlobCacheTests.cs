/*
 * Exercises the password-protected SQLite blob cache through a small subclass that can close its
 * connection, with each test on its own temporary database file. Values go in with InsertObject,
 * the connection is closed, and a second instance opened on the same file shows what survives. The
 * tests check that expired entries read as missing, that invalidation removes keys, and that the
 * file neither holds the plain value nor opens under another password. The constructor installs
 * the System.Text.Json serializer in CoreRegistrations before any cache is built, for the object
 * methods to use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Threading.Tasks;
using ReactiveMarbles.CacheDatabase.Core;
using ReactiveMarbles.CacheDatabase.EncryptedSqlite3;
using ReactiveMarbles.CacheDatabase.SystemTextJson;

namespace BraraRen.Tests.Cache;

public sealed class EncryptedSqliteBlobCacheTests : IDisposable
{
    /// <summary>
    /// A GUID in the name gives each test its own file; xUnit builds a new class instance per test,
    /// so Dispose deletes only that test's file.
    /// </summary>
    private readonly string _file = Path.Combine(Path.GetTempPath(), $"cache-{Guid.NewGuid():N}.db");

    public EncryptedSqliteBlobCacheTests() => CoreRegistrations.Serializer = new SystemJsonSerializer();

    public void Dispose() => File.Delete(_file);

    /// <summary>
    /// Subclasses only to reach Connection, so a test can close the file before reopening it or
    /// before Dispose deletes it.
    /// </summary>
    private sealed class TestCache(string file, string password) : EncryptedSqliteBlobCache(file, password)
    {
        public Task Close() => Connection.CloseAsync();
    }

    private record Profile(string Name, int Points);

    [Fact]
    public async Task Value_is_read_back_after_reopening()
    {
        var cache = new TestCache(_file, "pw-1");
        await cache.InsertObject("user.profile", new Profile("Ada", 42));
        // Closing before the second instance opens makes the reads below come from the file, not
        // from the first instance's live connection.
        await cache.Close();

        var reopened = new TestCache(_file, "pw-1");
        Assert.Equal(new Profile("Ada", 42), await reopened.GetObject<Profile>("user.profile"));
        Assert.Equal(new[] { "user.profile" }, await reopened.GetAllKeys().ToList());
        await reopened.Close();
    }

    [Fact]
    public async Task Expired_value_reads_as_missing()
    {
        var cache = new TestCache(_file, "pw-1");
        // An expiration one second in the past makes the entry expired as soon as it is written;
        // the one an hour ahead stays live.
        await cache.InsertObject("old", "x", DateTimeOffset.UtcNow.AddSeconds(-1));
        await cache.InsertObject("fresh", "y", DateTimeOffset.UtcNow.AddHours(1));

        await Assert.ThrowsAsync<KeyNotFoundException>(async () => await cache.GetObject<string>("old"));
        // An expired key has no creation time either, and GetAllKeys below leaves it out.
        Assert.Null(await cache.GetCreatedAt("old"));
        Assert.Equal("y", await cache.GetObject<string>("fresh"));
        Assert.Equal(new[] { "fresh" }, await cache.GetAllKeys().ToList());
        await cache.Close();
    }

    [Fact]
    public async Task Invalidate_removes_keys()
    {
        var cache = new TestCache(_file, "pw-1");
        foreach (var key in new[] { "a", "b", "c", "d" })
        {
            await cache.InsertObject(key, key);
        }

        await cache.Invalidate("a");
        // Invalidate takes one key or a list; after a, b and c are removed only d is left.
        await cache.Invalidate(new[] { "b", "c" });
        await Assert.ThrowsAsync<KeyNotFoundException>(async () => await cache.GetObject<string>("a"));
        Assert.Equal(new[] { "d" }, await cache.GetAllKeys().ToList());

        await cache.InvalidateAll();
        Assert.Empty(await cache.GetAllKeys().ToList());
        await cache.Close();
    }

    [Fact]
    public async Task File_written_with_one_password_does_not_open_with_another()
    {
        var cache = new TestCache(_file, "pw-1");
        await cache.InsertObject("secret", "plain-text-marker");
        await cache.Close();
        // The marker must not appear in the raw bytes, so the stored value is not kept as readable
        // UTF-8 text.
        Assert.DoesNotContain("plain-text-marker", Encoding.UTF8.GetString(File.ReadAllBytes(_file)));

        var other = new TestCache(_file, "pw-2");
        var ex = await Assert.ThrowsAnyAsync<Exception>(async () => await other.GetObject<string>("secret"));
        // The constructor with the wrong password does not throw; the first read fails with
        // SQLite's "file is not a database" message.
        Assert.Contains("file is not a database", ex.Message);
        await other.Close();
    }
}
