/*
 * Maps a prescription group to and from JSON with snake_case keys. The current prescription and
 * the person it is for are not stored as fields of their own. Both are derived from the first
 * chain in Chains. JSON members that match no property are collected in Extensions. Optional
 * numbers, text and dates are left out of the output when null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using ShoppingApi.Shared.DTO.Prescriptions.Converters;

#nullable enable
#pragma warning disable 1591

namespace ShoppingApi.Shared.DTO.Prescriptions;

public record PrescriptionGroup
{
    private Prescription? _current;

    [JsonPropertyName("prescription_group_id")]
    public string? PrescriptionGroupId { get; set; }

    [JsonPropertyName("current")]
    public Prescription? Current
    {
        // The first chain's Current is cached in _current on the first non-null read. After that,
        // later changes to Chains do not change this value. A null result is looked up again on
        // every read.
        get => _current ??= Chains?.FirstOrDefault()?.Current;
    }
    
    [JsonPropertyName("chains")]
    public IReadOnlyCollection<PrescriptionChain> Chains { get; set; } = new List<PrescriptionChain>();
    
    [JsonPropertyName("can_substitute")]
    public bool CanSubstitute { get; set; }

    [JsonPropertyName("description")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Description { get; set; }

    [JsonPropertyName("for")]
    public PrescriptionSubject For
    {
        get
        {
            // With no current prescription the result is the default struct. If PrescribedToId
            // equals CustomerId, both are copied, even when both are null. Otherwise the id is
            // PrescribedToId, or "unknown" when it is null. For example, a null PrescribedToId
            // with CustomerId "c1" gives "unknown".
            return Current == null 
                ? default
                : Current.PrescribedToId == Current.CustomerId
                ? new PrescriptionSubject(Current.PrescribedToId, Current.PrescribedToName)
                : new PrescriptionSubject(Current is { Source: PharmacyPrescriptionSource, PrescribedToId: not null } ? Current.PrescribedToId : Current.PrescribedToId ?? "unknown", Current.PrescribedToName);
        }
    }

    [JsonPropertyName("minimum_supply_interval")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? MinimumSupplyInterval { get; set; }

    [JsonPropertyName("note")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Note { get; set; }
    
    [JsonPropertyName("quantity_per_supply")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? QuantityPerSupply { get; set; }

    [JsonPropertyName("quantity_remaining")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? QuantityRemaining { get; set; }

    [JsonPropertyName("quantity_remaining_on")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    public NodaTime.LocalDate? QuantityRemainingOn { get; set; }

    [JsonPropertyName("reminder")]
    public PrescriptionGroupReminder Reminder { get; set; } = new();
    
    /// <summary>
    /// WhenWritingDefault leaves this key out of the output when the value is 0.
    /// </summary>
    [JsonPropertyName("total_supplies_remaining")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int TotalSuppliesRemaining { get; set; }

    /// <summary>
    /// This starts as null despite its non-nullable type, so a newly created instance may hold null
    /// here.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Extensions { get; set; } = default!;
}
