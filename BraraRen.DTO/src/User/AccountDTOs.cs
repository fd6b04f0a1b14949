/*
 * Request and response shapes for updating an account. UpdateAccountRequestDTO wraps an
 * UpdateAccountPayloadDTO holding profile fields, medication-name preferences and consent
 * settings, while the response record carries no fields.
 */
using System.ComponentModel.DataAnnotations;
using CustomerApi.Shared.DTO;
using NodaTime;
using CustomerApi.Shared.Enums;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.User;

public record UpdateAccountRequestDTO
{
    public UpdateAccountPayloadDTO Account { get; set; }
}

public record UpdateAccountResponseDTO
{
}

public record UpdateAccountPayloadDTO
{
    public string GivenName { get; set; }
    public string Surname { get; set; }
    public string Email { get; set; }
    public string Mobile { get; set; }
    public LocalDate? DateOfBirth { get; set; }
    public Gender? Gender { get; set; }
    /// <summary>
    /// A plain bool, so it reads as false when a caller leaves it unset.
    /// </summary>
    public bool GenericBrandPreferred { get; set; }
    public string? PreferredMedicationNameKind { get; set; }

    public CustomerConsentSettingsDTO ConsentSettings { get; set; }
}
