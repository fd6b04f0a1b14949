namespace BraraRen.DTO.Account
{
    /// <summary>
    /// Undecided is the zero value, matching the initializer in CreateAccountPreferencesDTO.
    /// </summary>
    public enum GenericMedicationsPreference
    {
        Undecided,
        DoPreferGenerics,
        DontPreferGenerics,

        // The names the app uses for the same choices.
        Default = Undecided,
        NotSelected = Undecided,
        Prefer = DoPreferGenerics,
        Yes = DoPreferGenerics,
        Generic = DoPreferGenerics,
        DoNotPrefer = DontPreferGenerics
    }
}
