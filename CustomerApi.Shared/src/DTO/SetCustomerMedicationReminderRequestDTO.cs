using System.Collections.Generic;

namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Batch of reminder settings for one BraraRenId. Reminders is nullable, unlike the
    /// collections that default to empty sets.
    /// </summary>
    public class SetCustomerMedicationReminderRequestDTO
    {
        public string? BraraRenId { get; set; }
        public ICollection<SetCustomerMedicationReminderDTO>? Reminders { get; set; }
    }
}
