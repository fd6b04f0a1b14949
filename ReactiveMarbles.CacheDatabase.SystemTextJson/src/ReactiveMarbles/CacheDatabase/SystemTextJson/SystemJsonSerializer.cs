using System.Text.Json;

using ReactiveMarbles.CacheDatabase.Core;

namespace ReactiveMarbles.CacheDatabase.SystemTextJson;

/// <summary>
/// The JSON serializer.
/// </summary>
public class SystemJsonSerializer : ISerializer
{
    /// <summary>
    /// Gets or sets the options.
    /// </summary>
    /// <value>
    /// The options.
    /// </value>
    public JsonSerializerOptions? Options { get; set; }

    /// <summary>
    /// Deserializes the specified bytes to an object.
    /// </summary>
    /// <typeparam name="T">The type to deserialize to.</typeparam>
    /// <param name="bytes">The bytes.</param>
    /// <returns>The deserialized object.</returns>
    public T? Deserialize<T>(byte[] bytes) =>
        (T?)JsonSerializer.Deserialize(bytes, typeof(T), Options);

    /// <summary>
    /// Serializes an item into bytes.
    /// </summary>
    /// <typeparam name="T">The type of the item.</typeparam>
    /// <param name="item">The item to serialize.</param>
    /// <returns>
    /// The data byte array.
    /// </returns>
    public byte[] Serialize<T>(T? item) =>
        JsonSerializer.SerializeToUtf8Bytes(item, Options);
}
