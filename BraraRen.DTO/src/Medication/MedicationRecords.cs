/*
 * Request and response records for setting a medication's reminder and generic preferences; each
 * response echoes the requested value alongside a medication.
 */
using BraraRen.DTO.Markers;
using NodaTime;

namespace BraraRen.DTO.Medication;

public record SetMedicationReminderPreferencesRequestDTO
{
    public string CustomerMedicationId { get; set; }
    public MedicationReminderPreferencesDTO Preferences { get; set; }
}

public record SetMedicationReminderPreferencesResponseDTO
{
    public MedicationReminderPreferencesDTO RequestedPreferences { get; set; }

    public MedicationDTO Medication { get; set; }
}

public record SetMedicationGenericPreferenceRequestDTO 
{
    public string CustomerMedicationId { get; set; }

    public bool PreferGeneric { get; set; }
}

public record SetMedicationGenericPreferenceResponseDTO
{
    public string CustomerMedicationId { get; set; }

    public bool RequestedGenericPreference { get; set; }

    public MedicationDTO Medication { get; set; }
}

/// <summary>
/// With no members, any two instances compare equal under record value equality.
/// </summary>
public record FinishTakingMedicationResponseDTO {}

public record MedicationReminderPreferencesDTO : CustomerMedicationReminderDTO {
    public MedicationReminderPreferencesDTO() {}

    /// <summary>
    /// Passes other to the base constructor taking a CustomerMedicationReminderDTO, so an existing
    /// reminder can be rewrapped as preferences.
    /// </summary>
    public MedicationReminderPreferencesDTO(CustomerMedicationReminderDTO other) : base(other) { }
}
