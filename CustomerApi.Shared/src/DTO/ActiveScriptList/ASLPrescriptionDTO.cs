/*
 * Holds one prescription's data as a mutable record: ids and a token, medicine names and form,
 * patient name, prescribed date, repeat and supply counts, status, dose text and string maps.
 */
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record ASLPrescriptionDTO
{
    public string Id { get; set; }

    public string Token { get; set; }

    public string PublicUrl { get; set; }

    public string Kind { get; set; }

    public string Source { get; set; }

    public bool IsHidden { get; set; }

    public bool IsChartBased { get; set; }

    /// <summary>
    /// Starts empty rather than null; record equality compares this map by reference, not by
    /// contents.
    /// </summary>
    public Dictionary<string, string> Identifiers { get; set; } = new();

    public PatientStubDTO Patient { get; set; }

    public string BrandName { get; set; }

    public string GenericName { get; set; }

    /// <summary>
    /// NodaTime LocalDate is a calendar date with no time of day or zone.
    /// </summary>
    public NodaTime.LocalDate DatePrescribed { get; set; }

    public int NumberOfRepeats { get; set; }

    public int RepeatNumber { get; set; }

    public int SuppliesRemaining { get; set; }

    public string Status { get; set; }

    public string Intent { get; set; }

    public string MedicationForm { get; set; }

    public string MedicationStrength { get; set; }

    public string Quantity { get; set; }

    public string ExpectedSupplyDuration { get; set; }

    public string DoseInstruction { get; set; }

    /// <summary>
    /// Nullable, so null stays distinct from an explicit false.
    /// </summary>
    public bool? SubstitutionAllowed { get; set; }

    public Dictionary<string, string> AllExtensions { get; set; } = new();

    public string PayloadSha256 { get; set; }

}
