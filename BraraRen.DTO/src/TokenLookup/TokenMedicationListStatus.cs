/*
 * Whether a token is in the medication list, with Unset as the default.
 */
namespace BraraRen.DTO.TokenLookup
{
    public enum TokenMedicationListStatus
    {
        Unset,
        NotInMedicationList,
        InMedicationList
    }
}
