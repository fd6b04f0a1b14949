using NodaTime;
using ShoppingApi.Shared.DTO.Prescriptions.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Prescriptions;

/// <summary>
/// As a record, equality compares every property, including the Identifiers, Stack and Extensions
/// collection references, so two separately deserialized copies are not equal and HashSet lookups
/// in Stack match only the same instance.
/// </summary>
public record Prescription
{
    /// <summary>
    /// Always serialized; non-nullable string but nothing here enforces a value, so it may still be
    /// null after deserialization.
    /// </summary>
    [JsonPropertyName("customer_id")]
    public string CustomerId { get; set; }

    /// <summary>
    /// Identity used by FollowedByPrescriptionId and PrecededByPrescriptionId in other
    /// prescriptions to form a chain.
    /// </summary>
    [JsonPropertyName("prescription_id")]
    public string PrescriptionId { get; set; }

    /// <summary>
    /// Prescription availability
    ///
    /// See also Fhir: CarePlanModel.Status
    /// `order-hub`, `planned`, `proposed`, `phrammacist`, `physician`.
    ///
    /// order-hub: not actionable yet
    /// proposed: inactive, not approved, may have errors
    /// phramacist: requires phramacist to approve
    /// physician: requires prescriber to approve
    /// planned: active
    /// </summary>
    [JsonPropertyName("availability")]
    public string Availability { get; set; }

    /// <summary>
    /// Always written, even when null, unlike Instruction below.
    /// </summary>
    [JsonPropertyName("description")]
    public string Description { get; set; }

    /// <summary>
    /// Omitted from JSON when null, so readers must treat a missing field as no instruction.
    /// </summary>
    [JsonPropertyName("instruction")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Instruction { get; set; }

    /// <summary>
    /// Prescription kind
    ///
    /// See also Fhir: https://build.fhir.org/valueset-medicationrequest-intent.html
    /// `order`, `plan`, `proposal`
    ///
    /// order: placed, legally binding
    /// plan: intent to order, can be withdrawn
    /// proposal: suggestion, can be rejected
    /// </summary>
    [JsonPropertyName("kind")]
    public string Kind { get; set; }

    #region Source
    /// <summary>
    /// Prescription source
    ///
    /// `patient`, `practitioner` `related_person`, `device`, `document`, `organization`
    /// </summary>
    [JsonPropertyName("source")]
    public IPrescriptionSource Source { get; set; }
    #endregion

    #region Progress
    /// <summary>
    /// Prescription progress / progress history
    ///
    /// `on-hold`, `initiated`, `requested`, `received`, `preparation`, `performing`, 
    ///  `performed`, `unable to perform`, `not-performed`, `failed`, `issued`.
    /// </summary>
    [JsonPropertyName("state")]
    public string State { get; set; }

    /// <summary>
    /// Prescription time
    ///
    /// `authored on`, `prepared on`, `provided on`
    /// </summary>
    [JsonPropertyName("authored_on")]
    [JsonConverter(typeof(NodaTimeLocalDateJsonConverter))]
    public LocalDate AuthoredOn { get; set; }

    /// <summary>
    /// Moment prepared batch
    /// </summary>
    [JsonPropertyName("prepared_on")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    public LocalDate? PreparedOn { get; set; }

    /// <summary>
    /// Moment provided batch
    /// ie. -submitted
    /// </summary>
    [JsonPropertyName("provided_on")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    public LocalDate? ProvidedOn { get; set; }
    #endregion

    #region Supply
    /// <summary>
    /// Prescription supply remaining
    /// </summary>
    [JsonPropertyName("supplies_remaining")]
    public int SuppliesRemaining { get; set; }

    /// <summary>
    /// Prescription supply duration, after `authoredOn`
    /// </summary>
    [JsonPropertyName("valid_after")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    public LocalDate? ValidAfter { get; set; }

    /// <summary>
    /// Prescription supply duration, after `authoredOn`
    /// </summary>
    [JsonPropertyName("valid_until")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonConverter(typeof(NullableNodaTimeLocalDateJsonConverter))]
    public LocalDate? ValidUntil { get; set; }
    #endregion

    #region Conditions
    /// <summary>
    /// Prescription is archived
    /// </summary>
    [JsonPropertyName("is_archived")]
    public bool IsArchived { get; set; }

    /// <summary>
    /// Prescription is removed / destroyed
    /// </summary>
    [JsonPropertyName("is_removed")]
    public bool IsRemoved { get; set; }
    #endregion

    #region Person
    /// <summary>
    /// Prescription practitioner name
    /// </summary>
    [JsonPropertyName("prescribed_by_name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? PrescribedByName { get; set; }

    /// <summary>
    /// Prescription id of customer this is applied to
    /// </summary>
    [JsonPropertyName("prescribed_to_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? PrescribedToId { get; set; }

    /// <summary>
    /// Prescription customer name this is applied to
    ///
    /// Fhir Patient.full_name
    /// </summary>
    [JsonPropertyName("prescribed_to_name")]
    public string PrescribedToName { get; set; }
    #endregion

    /// <summary>
    /// Prescription system external reference; identifiers
    /// </summary>
    [JsonPropertyName("identifiers")]
    public HashSet<PrescriptionIdentifier> Identifiers { get; set; } = new HashSet<PrescriptionIdentifier>();

    /// <summary>
    /// Prescription stack: medicines, supplies, devices, bandages, excipients, liquids
    /// </summary>
    [JsonPropertyName("stack")]
    public HashSet<Prescription> Stack { get; set; } = new HashSet<Prescription>();

    /// <summary>
    /// Free-form string pairs; an empty dictionary is still written as an empty object because no
    /// ignore condition applies.
    /// </summary>
    [JsonPropertyName("extensions")]
    public Dictionary<string, string> Extensions { get; set; } = new Dictionary<string, string>();

    /// <summary>
    /// Prescription id of following prescription (chain)
    /// </summary>
    [JsonPropertyName("followed_by_prescription_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? FollowedByPrescriptionId { get; set; }

    /// <summary>
    /// Prescription id of preceding prescription (chain)
    /// </summary>
    [JsonPropertyName("preceded_by_prescription_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? PrecededByPrescriptionId { get; set; }

    /// <summary>
    /// Not serialized, so after a JSON round trip the link survives only through
    /// FollowedByPrescriptionId and must be rebuilt by the caller.
    /// </summary>
    [JsonIgnore]
    public Prescription? FollowedBy { get => _followedBy?.Target; set => _followedBy = value is null ? null : new Link(value); }

    private Link? _followedBy;

    /// <summary>
    /// Same as FollowedBy: only PrecededByPrescriptionId is written to JSON, and this object link
    /// is lost on deserialization.
    /// </summary>
    [JsonIgnore]
    public Prescription? PrecededBy { get => _precededBy?.Target; set => _precededBy = value is null ? null : new Link(value); }

    private Link? _precededBy;

    [ThreadStatic]
    private static HashSet<Prescription>? _printing;

    public override string ToString()
    {
        _printing ??= new HashSet<Prescription>(ReferenceEqualityComparer.Instance);
        if (!_printing.Add(this))
            return $"{GetType().Name} {{ {nameof(PrescriptionId)} = {PrescriptionId} }}";
        try
        {
            var builder = new StringBuilder();
            builder.Append(GetType().Name).Append(" { ");
            if (PrintMembers(builder))
                builder.Append(' ');
            builder.Append('}');
            return builder.ToString();
        }
        finally
        {
            _printing.Remove(this);
        }
    }

    /// <summary>
    /// Holds a linked prescription so record equality and hashing compare the link by instance.
    /// </summary>
    private sealed class Link
    {
        public Link(Prescription target) => Target = target;

        public Prescription Target { get; }

        public override bool Equals(object? obj) => obj is Link other && ReferenceEquals(Target, other.Target);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(Target);
    }
}

/// <summary>
/// Prescription-chain.
///
/// Prescriptions which are -directly- related to each other: i.e. all *-existing-* ways to get there; but
/// one way to go there.
/// </summary>
public record PrescriptionChain(IReadOnlyCollection<Prescription> Prescriptions)
{
    /// <summary>
    /// Backing cache for Current; null until Current is first read, and read again on each access
    /// while the collection stays empty.
    /// </summary>
    private Prescription? _current;

    /// <summary>
    /// Re-declared so the positional parameter serializes under the snake_case name; it is assigned
    /// from the constructor argument, and an init accessor allows replacing it with a
    /// with-expression.
    /// </summary>
    [JsonPropertyName("prescriptions")]
    public IReadOnlyCollection<Prescription> Prescriptions { get; init; } = Prescriptions;

    /// <summary>
    /// Resolved lazily on first read and then cached, so replacing items inside Prescriptions later
    /// does not change it. The current item is simply the first one in the collection's enumeration
    /// order, and on an empty chain it is null despite the non-nullable type.
    /// </summary>
    [JsonPropertyName("current")]
    public Prescription Current => _current ??= Prescriptions.FirstOrDefault();
}
