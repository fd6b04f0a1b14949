/*
 * Defines the JSON shape of an offer and its action for System.Text.Json, mapping each property to
 * a snake_case name prefixed with offer_ or action_. Fields marked WhenWritingNull drop their key
 * from the output when null instead of writing null, and the other fields are always written.
 * OfferActionDTO sits under offer_action, and its extension dictionary keeps action keys that
 * match no named property.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO
{
    public record OfferDTO
    {
        [JsonPropertyName("offer_action")]
        public OfferActionDTO Action { get; set; }

        [JsonPropertyName("offer_conditions")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Conditions { get; set; }

        [JsonPropertyName("offer_headline")]
        public string Headline { get; set; }

        [JsonPropertyName("offer_identifier")]
        public string Identifier { get; set; }

        /// <summary>
        /// Starts as a new instance, so a constructed offer has an image object even when
        /// offer_image is absent from incoming JSON.
        /// </summary>
        [JsonPropertyName("offer_image")]
        public OfferImage Image { get; set; } = new OfferImage();

        [JsonPropertyName("offer_instructions")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<string> Instructions { get; set; }

        [JsonPropertyName("offer_is_interactive")]
        public bool IsInteractive { get; set; }

        /// <summary>
        /// Keeps "unset" when offer_layout is missing on read, and is always written because it has
        /// no ignore condition.
        /// </summary>
        [JsonPropertyName("offer_layout")]
        public string Layout { get; set; } = "unset";

        [JsonPropertyName("offer_medium")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Medium { get; set; }

        [JsonPropertyName("offer_name")]
        public string Name { get; set; }

        /// <summary>
        /// Only null is omitted, so a value of 0 is still written as "offer_points": 0.
        /// </summary>
        [JsonPropertyName("offer_points")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? Points { get; set; }

        [JsonPropertyName("offer_subtitle")]
        public string Subtitle { get; set; }

        [JsonPropertyName("offer_text")]
        public string Text { get; set; }

        [JsonPropertyName("offer_valid_after")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DateTimeOffset? ValidAfter { get; set; }

        [JsonPropertyName("offer_valid_until")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DateTimeOffset? ValidUntil { get; set; }

        [JsonPropertyName("offer_website_url")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string WebsiteUrl { get; set; }
    }

    public record OfferActionDTO
    {
        [JsonPropertyName("action_kind")]
        public string Kind { get; set; }

        [JsonPropertyName("action_label")]
        public string Label { get; set; }

        [JsonPropertyName("action_parameter")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Parameter { get; set; }

        [JsonPropertyName("action_parameter_for_web")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ParameterForWeb { get; set; }

        /// <summary>
        /// On read, this collects action keys other than the four named ones; on write, it emits
        /// them back as sibling properties in the action object.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JsonElement> Extensions { get; set; }
    }
}
