/*
 * Requests an enabled or disabled state for one customer medication.
 */
namespace CustomerApi.Shared.DTO
{
    public class UpdateMedicationRequestDTO
    {
        public string? CustomerMedicationId { get; set; }
        public bool Enabled { get; set; }
    }
}
