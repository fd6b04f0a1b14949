/*
 * Carries a partial update of reminder preferences for one customer medication. Every setting is
 * nullable, so an omitted field differs from false or zero.
 */
using System;

namespace CustomerApi.Shared.DTO
{
    public class SetMedicationReminderPreferencesRequestDTO
    {
        /// <summary>
        /// The medication that this request accesses.
        /// </summary>
        public string? CustomerMedicationId { get; set; }

        public bool? CalendarReminder { get; set; }
        public int? CalendarReminderValue { get; set; }
        public bool? PeriodicReminder { get; set; }
        public int? PeriodicReminderValue { get; set; }
        public DateTime? ScheduledOn { get; set; }
        /// <summary>
        /// These explicit null initialisers equal the default for bool?.
        /// </summary>
        public bool? ScriptExpiredReminder { get; set; } = null;
        public bool? ScriptRenewalReminder { get; set; } = null;
        public bool? SupplyRenewalReminder { get; set; } = null;
    }
}
