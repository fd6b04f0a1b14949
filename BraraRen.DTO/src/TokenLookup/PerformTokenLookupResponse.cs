/*
 * Shapes the result of a token lookup. LookupTokenResponseDTO pairs a
 * PerformTokenLookupResponseDTO with a medication list status. That response inherits URI,
 * outcome, provider, token, payload format, payload hash and error fields from its base and adds a
 * PrescriptionDTO payload, which in turn nests a PatientStubDTO.
 */
using NodaTime;

namespace BraraRen.DTO.TokenLookup;

public class LookupTokenResponseDTO
{
    public PerformTokenLookupResponseDTO Response { get; set; }
    public TokenMedicationListStatus MedicationListStatus { get; set; }
}

public class ElectronicPrescriptionErrorInfoDTO
{
    public string Message { get; set; }
}

public class PatientStubDTO
{
    public string IHI { get; set; }
    public string GivenName { get; set; }
    public string FamilyName { get; set; }
    /// <summary>
    /// Nullable, so a patient stub can lack a date of birth, unlike the non-nullable
    /// DatePrescribed.
    /// </summary>
    public LocalDate? DateOfBirth { get; set; }
    public string Gender { get; set; }
}

public class PerformTokenLookupResponseBaseDTO
{
    public string Uri { get; set; }
    public PerformTokenLookupOutcome Outcome { get; set; }
    public string ProviderIdentifier { get; set; }
    public string Token { get; set; }
    public string PayloadFormat { get; set; }
    public string FhirPayloadSha256 { get; set; }
    public ElectronicPrescriptionErrorInfoDTO ErrorInfo { get; set; }
}

/// <summary>
/// Only adds Payload; every other field comes from the base class.
/// </summary>
public class PerformTokenLookupResponseDTO : PerformTokenLookupResponseBaseDTO
{
    public PrescriptionDTO Payload { get; set; }
}

public class PrescriptionDTO
{
    public PatientStubDTO Patient { get; set; }
    public string BrandName { get; set; }
    public string GenericName { get; set; }
    public LocalDate DatePrescribed { get; set; }
    /// <summary>
    /// The repeat and supply counts are plain ints, so no range is enforced here.
    /// </summary>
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
    /// Nullable, so an absent value stays distinct from an explicit false.
    /// </summary>
    public bool? SubstitutionAllowed { get; set; }
}
