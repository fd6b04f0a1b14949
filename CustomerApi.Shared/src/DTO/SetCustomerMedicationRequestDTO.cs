using System.Collections.Generic;

namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Batch of medication records for one BraraRenId. Medication is nullable, so an absent list
    /// differs from an empty one.
    /// </summary>
    public class SetCustomerMedicationRequestDTO
    {
        public string? BraraRenId { get; set; }

        public ICollection<SetCustomerMedicationDTO>? Medication { get; set; }
    }
}
