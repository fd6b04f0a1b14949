using System;

namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Reminder entry keyed by the trade product pack identifier. Deleted marks removal inside the
    /// batch, and SupplyRemaining is the count as at SupplyRemainingAsAt.
    /// </summary>
    public class SetCustomerMedicationReminderDTO
    {
        /// <summary>
        /// Composite keys due to limitation in BraraRen design
        /// </summary>
        public string? SctTradeProductPackIdentifier { get; set; }
        public bool Enabled { get; set; }
        public int SupplyRemaining { get; set; }
        public int ReminderOffset { get; set; }
        public DateTimeOffset SupplyRemainingAsAt { get; set; }
        public bool Deleted { get; set; }
    }
}
