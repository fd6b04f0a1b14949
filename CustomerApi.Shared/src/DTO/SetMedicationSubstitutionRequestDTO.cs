namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Sets whether one medication may be substituted. Substitutable defaults to false when
    /// omitted.
    /// </summary>
    public class SetMedicationSubstitutionRequestDTO
    {
        /// <summary>
        /// The medication that this request accesses.
        /// </summary>
        public string? CustomerMedicationId { get; set; }

        public bool Substitutable { get; set; }
    }
}
