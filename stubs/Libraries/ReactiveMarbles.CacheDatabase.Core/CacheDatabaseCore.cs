// Stand-in for ReactiveMarbles.CacheDatabase.Core (not served): the serializer contract that
// ReactiveMarbles.CacheDatabase.SystemTextJson's SystemJsonSerializer implements and the static
// registration through which BraraRen.Mobile.Core's ContainerBuilder hands it to
// ReactiveMarbles.CacheDatabase.EncryptedSqlite3's EncryptedSqliteBlobCache.

namespace ReactiveMarbles.CacheDatabase.Core
{
    /// <summary>
    /// Turns cache values into bytes and back.
    /// </summary>
    public interface ISerializer
    {
        byte[] Serialize<T>(T? item);

        T? Deserialize<T>(byte[] bytes);
    }

    /// <summary>
    /// Process-wide registrations the blob caches read.
    /// </summary>
    public static class CoreRegistrations
    {
        /// <summary>
        /// Gets or sets the serializer every blob cache uses for its values.
        /// </summary>
        public static ISerializer? Serializer { get; set; }
    }
}
