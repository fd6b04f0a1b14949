/*
 * Describes one sqlite-net table row holding cached bytes under a string key, with creation time,
 * optional expiry and type name.
 */
using SQLite;

namespace ReactiveMarbles.CacheDatabase.EncryptedSqlite3
{
    internal class CacheEntry
    {
        [PrimaryKey]
        [Unique]
        public string? Id { get; set; }

        public System.DateTimeOffset CreatedAt { get; set; }

        [Indexed]
        public System.DateTimeOffset? ExpiresAt { get; set; }

        [Indexed]
        public string? TypeName { get; set; }

        /// <summary>
        /// Defaults to an empty array, so a new entry holds no bytes rather than null.
        /// </summary>
        public byte[]? Value { get; set; } = System.Array.Empty<byte>();
    }
}
