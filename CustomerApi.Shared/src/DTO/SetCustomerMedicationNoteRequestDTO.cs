namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Assigns a note to one customer medication. Both fields are nullable, so Note may arrive as
    /// null.
    /// </summary>
    public class SetCustomerMedicationNoteRequestDTO
    {
        /// <summary>
        /// The medication that this request accesses.
        /// </summary>
        public string? CustomerMedicationId { get; set; }

        /// <summary>
        /// The note to assign for this medication.
        /// </summary>
        public string? Note { get; set; }
    }
}
