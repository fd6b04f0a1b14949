/*
 * Declares a record with no members, so this request carries no parameters.
 */
namespace BraraRen.DTO.Medication
{
    public record GetMedicationListRequestDTO
    {
    }
}
