namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Names the customer medication to fetch. The identifier is nullable and may arrive unset.
    /// </summary>
    public class GetMedicationRequestDTO
    {
        /// <summary>
        /// The medication that this request accesses.
        /// </summary>
        public string? CustomerMedicationId { get; set; }
    }
}
