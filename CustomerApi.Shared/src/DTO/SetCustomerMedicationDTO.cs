/*
 * Describes one medication record within a batch set request, with an optional reminder and its
 * scripts.
 */
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO
{
    public class SetCustomerMedicationDTO
    {
        public string? SharedStoreId { get; set; }
        /// <summary>
        /// Composite keys due to limitation in BraraRen design
        /// </summary>
        public string? SctTradeProductPackIdentifier { get; set; }
        public bool Enabled { get; set; }
        public int RepeatsRemaining { get; set; }
        public bool Deleted { get; set; }
        /// <summary>
        /// Null when the record carries no reminder.
        /// </summary>
        public SetCustomerMedicationReminderDTO? CustomerMedicationReminder { get; set; }
        /// <summary>
        /// Starts empty, never null by default; the HashSet compares script instances by reference.
        /// </summary>
        public ICollection<SetCustomerMedicationScriptDTO> Scripts { get; set; } = new HashSet<SetCustomerMedicationScriptDTO>();
    }
}
