namespace CustomerApi.Shared.DTO
{
    using System.Text.Json.Serialization;

    /// <summary>
    /// Defines a client preference
    /// </summary>
    /// <remarks>
    /// From the perspective of the client, a preference can be three
    /// different things, a boolean switch, a cascader or a treeselect. These
    /// UI elements are differentiated by the "kind" attribute.
    /// </remarks>
    public record CustomerPreferenceDTO
    {
        /// <summary>
        /// The attributes fix the snake_case JSON names, so renaming a property leaves the wire
        /// format unchanged.
        /// </summary>
        [JsonPropertyName("name")]
        public string? Name { get; set; } = null;

        [JsonPropertyName("title")]
        public string? Title { get; set; } = null;

        [JsonPropertyName("description")]
        public string? Description { get; set; } = null;

        [JsonPropertyName("kind")]
        public string? Kind { get; set; } = null;

        /// <summary>
        /// Non-nullable, so a payload that omits "value" reads as false rather than null.
        /// </summary>
        [JsonPropertyName("value")]
        public bool Value { get; set; }

        [JsonPropertyName("value_style")]
        public string? ValueStyle { get; set; } = null;
    }
}
