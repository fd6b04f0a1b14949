/*
 * Carries the medication name kind a customer prefers, as free text.
 */
namespace CustomerApi.Shared.DTO;

public class SetMedicationNamePreferenceDTO
{
    public string MedicationNameKind { get; set; }
}
