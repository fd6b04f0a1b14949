/*
 * Records that model parts of an analytics event context, serialised with System.Text.Json under
 * snake_case names. Library and operating system records each hold a name and a version. The
 * traits record holds optional identity fields, each left out of the output when null. ExternalId
 * pairs an id and a type with fixed collection and encoding values, and KnownExternalIdType lists
 * type strings.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.Analytics;

public record RawEventContextLibrary
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }
}

public record RawEventContextOperatingSystem
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("version")]
    public string Version { get; set; }
}

public record RawEventContextTraits
{
    [JsonPropertyName("created_at")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public DateTimeOffset ? CreatedAt { get; set; }

    [JsonPropertyName("email")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Email { get; set; }

    [JsonPropertyName("first_name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string FirstName { get; set; }

    [JsonPropertyName("id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Id { get; set; }

    [JsonPropertyName("last_name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string LastName { get; set; }

    [JsonPropertyName("phone")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string Phone { get; set; }

    /// <summary>
    /// On reading, JSON properties that match no declared name are stored here. On writing, its
    /// entries are emitted as extra top-level properties.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, object> Extensions { get; set; }
}

public record ExternalId
{
    /// <summary>
    /// Collection and Encoding have no setter, so they always write their fixed strings and cannot
    /// take an incoming value.
    /// </summary>
    [JsonPropertyName("collection")]
    public string Collection { get { return "users"; } }

    [JsonPropertyName("encoding")]
    public string Encoding { get { return "none"; } }

    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("type")]
    public string Type { get; set; }
}

public static class KnownExternalIdType
{
    public const string CustomerId = "brararen_customer_id_base64";
    public const string IdentityId  = "brararen_identity_id_base64";
    public const string LoyaltyMemberId = "loyalty_member_id";
}
