using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Prescriptions;

/// <summary>
/// Archives the customer prescription named by its id.
/// </summary>
public record ArchiveCustomerPrescriptionRequestDTO
{
    [JsonPropertyName("customer_prescription_id")]
    public string CustomerPrescriptionId { get; set; }
}

public record ArchiveCustomerPrescriptionResponseDTO
{
}

/// <summary>
/// Restores the archived customer prescription named by its id.
/// </summary>
public record RestoreCustomerPrescriptionRequestDTO
{
    [JsonPropertyName("customer_prescription_id")]
    public string CustomerPrescriptionId { get; set; }
}

/// <summary>
/// Removes the customer prescription named by its id for good.
/// </summary>
public record RemoveCustomerPrescriptionRequestDTO
{
    [JsonPropertyName("customer_prescription_id")]
    public string CustomerPrescriptionId { get; set; }
}

public record RemoveCustomerPrescriptionResponseDTO
{
}
