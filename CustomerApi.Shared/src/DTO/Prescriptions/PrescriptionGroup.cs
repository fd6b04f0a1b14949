/*
 * Describes a group of prescription chains for JSON output, with supply and reminder fields set by
 * callers and several values derived on read. Current takes the first chain's current prescription
 * and caches it, For builds the subject from Current, and Events flattens every prescription in
 * every chain into a dated history. JSON properties with no matching member are kept in
 * Extensions.
 */
namespace CustomerApi.Shared.DTO.Prescriptions;

using Converters;

using NodaTime;

using System.Text.Json;
using System.Text.Json.Serialization;

public record PrescriptionGroup
{
    private Prescription _current;

    [JsonPropertyName("prescription_group_id")]
    public string PrescriptionGroupId { get; set; }

    [JsonPropertyName("current")]
    public Prescription Current
    {
        get
        {
            // Only a non-null result is cached, so an empty Chains list or an empty first chain is
            // checked again on each read.
            this._current ??= this.Chains.FirstOrDefault()?.Current;

            return this._current;
        }
    }

    [JsonPropertyName("chains")]
    public IReadOnlyCollection<PrescriptionChain> Chains { get; set; } = new List<PrescriptionChain>();

    [JsonPropertyName("can_substitute")]
    public bool CanSubstitute { get; set; }

    [JsonPropertyName("description")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Description { get; set; }

    [JsonPropertyName("events")]
    public IReadOnlyCollection<PrescriptionEvent> Events
    {
        get
        {
            // Each prescription gives a "New prescription" event on AuthoredOn and, when
            // ProvidedOn is set, also a "Dispensed" event. Distinct merges equal
            // date-and-description pairs by record equality, and the newest dates come first, with
            // ties ordered by description. For example, two prescriptions authored on the same day
            // yield one "New prescription" event.
            return this.Chains
                .SelectMany(c => c.Prescriptions)
                .SelectMany(p =>
                {
                    var prescribedOn = new PrescriptionEvent(p.AuthoredOn, "New prescription");
                    var providedOn = p.ProvidedOn is not null
                        ? new PrescriptionEvent(p.ProvidedOn.Value, "Dispensed")
                        : null;

                    return providedOn is not null
                        ? new List<PrescriptionEvent> { prescribedOn, providedOn }
                        : new List<PrescriptionEvent> { prescribedOn };
                })
                .Distinct()
                .OrderByDescending(e => e.Date)
                .ThenBy(e => e.Description)
                .ToList();
        }
    }

    [JsonPropertyName("for")]
    public PrescriptionSubject For
    {
        get
        {
            if (this.Current == null)
            {
                return default;
            }

            // Both ids being null also counts as equal here, so a null id can be returned.
            if (this.Current.PrescribedToId == this.Current.CustomerId)
            {
                return new PrescriptionSubject(this.Current.PrescribedToId, this.Current.PrescribedToName);
            }

            if (this.Current is { Source: PharmacyPrescriptionSource, PrescribedToId: not null })
            {
                return new PrescriptionSubject(this.Current.PrescribedToId, this.Current.PrescribedToName);
            }

            // Any remaining case keeps a non-null id and replaces a null id with "unknown".
            return new PrescriptionSubject(this.Current.PrescribedToId ?? "unknown", this.Current.PrescribedToName);
        }
    }

    [JsonPropertyName("is_packed")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public bool? IsPacked { get; set; }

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
    public LocalDate? QuantityRemainingOn { get; set; }

    /// <summary>
    /// Starts as a new instance, so it serializes as an object of false flags unless replaced.
    /// </summary>
    [JsonPropertyName("reminder")]
    public PrescriptionGroupReminder Reminder { get; set; } = new();

    [JsonPropertyName("total_supplies_remaining")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int TotalSuppliesRemaining { get; set; }

    /// <summary>
    /// Filled on read with unmatched JSON properties, which are written back out on write.
    /// </summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement>? Extensions { get; set; }
}
