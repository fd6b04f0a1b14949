namespace BraraRen.DTO.Account
{
    /// <summary>
    /// Undecided is the zero value, matching the initializer in CreateAccountPreferencesDTO.
    /// </summary>
    public enum GenericMedicationsPreference
    {
        Undecided,
        DoPreferGenerics,
        DontPreferGenerics
    }
}
