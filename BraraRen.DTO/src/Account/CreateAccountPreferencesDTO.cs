/*
 * Carries the generics preference chosen at sign-up, and it defaults to Undecided when unset.
 */
namespace BraraRen.DTO.Account
{
    public class CreateAccountPreferencesDTO
    {
        public GenericMedicationsPreference GenericsPreference { get; set; } = GenericMedicationsPreference.Undecided;
    }
}
