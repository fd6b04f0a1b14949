/*
 * Carries only the nullable ID of the customer medication to delete.
 */
namespace CustomerApi.Shared.DTO
{
    public class DeleteCustomerMedicationRequestDTO
    {
        public string? CustomerMedicationId { get; set; }
    }
}
