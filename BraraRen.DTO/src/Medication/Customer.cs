/*
 * Data shapes for customers and their medications: reminders, identifiers, prescription scripts
 * with their identifiers, supply tracking, and requests to finish, restore or set a medication's
 * supply. Most types are plain property bags, and those declared as records compare by value
 * rather than by reference. Child types point back to their parent through string ids such as
 * CustomerMedicationId and CustomerMedicationScriptId. Supply data is the only place with
 * behaviour: CurrentSupplyRemaining turns a stored day count and its start time into the days
 * still left as of now.
 */
using System;
using System.Collections.Generic;


namespace BraraRen.DTO.Medication
{
    /// <summary>
    /// Declared as a record, so two stubs with the same property values are equal.
    /// </summary>
    public record CustomerStubDTO
    {
        public CustomerRelationshipKind RelationshipKind { get; set; }
        public string CustomerId { get; set; }
        public string GivenName { get; set; }
        public string OtherName { get; set; }
        public string PreferredGivenName { get; set; }
        public string Surname { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string Gender { get; set; }
        public bool PrefersGenerics { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string NdssNumber { get; set; }
    }

    public class CustomerMedicationInformationBadge
    {
        public string Label { get; set; }
        public CustomerMedicationInformationBadgeKind Kind { get; set; }
        public CustomerMedicationInformationBadgeAction? action { get; set; }
    }

    public record CustomerMedicationReminderDTO
    {
        public string CustomerMedicationId { get; set; }
        public bool CalendarReminder { get; set; }
        public int? CalendarReminderValue { get; set; }
        public bool PeriodicReminder { get; set; }
        public int? PeriodicReminderValue { get; set; }
        public DateTime? ScheduledOn { get; set; }
        public bool ScriptExpiredReminder { get; set; }
        public bool ScriptRenewalReminder { get; set; }
        public bool SupplyRenewalReminder { get; set; }
    }

    public class CustomerMedicationIdentifierDTO
    {
        public string CustomerMedicationId { get; set; }
        public string Kind { get; set; }
        public string Value { get; set; }

        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
    }

    public class CustomerMedicationScriptDTO
    {
        public string Id { get; set; }
        public string CustomerMedicationId { get; set; }
        public string DosageInstruction { get; set; }
        public DateTime? ExpiredOn { get; set; }
        public string Kind { get; set; }
        public string Name { get; set; }
        public DateTime? PrescribedOn { get; set; }
        public string PrescribedTo { get; set; }
        public int RepeatsRemaining { get; set; }
        public string State { get; set; }
        public string StoreId { get; set; }
        public StoreDTO Store { get; set; }
        public DateTime? SuppliedOn { get; set; }
        public int? SuppliedDuration { get; set; }
        public int? SuppliedQuantity { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }

        /// <summary>
        /// Starts as an empty set, so a new script has no null collection to check before adding.
        /// The element type is a class with no equality members, so the set removes only duplicate
        /// references, not duplicate values.
        /// </summary>
        public ICollection<CustomerMedicationScriptIdentifierDTO> Identifiers { get; set; } =
            new HashSet<CustomerMedicationScriptIdentifierDTO>();
    }

    public class CustomerMedicationScriptIdentifierDTO
    {
        public string CustomerMedicationScriptId { get; set; }
        public string Kind { get; set; }
        public string Value { get; set; }

        public DateTimeOffset CreatedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
    }

    /// <summary>
    /// Remaining is a day count measured from RemainingAt, and Increment sits alongside them.
    /// </summary>
    public record CustomerMedicationSupplyDTO
    {
        public string CustomerMedicationId { get; set; }
        public bool Enabled { get; set; }
        public int Increment { get; set; }
        public int Remaining { get; set; }
        public DateTimeOffset? RemainingAt { get; set; }

        /// <summary>
        /// Returns whole days left, rounded up, and never a negative number.
        /// </summary>
        public int CurrentSupplyRemaining()
        {
            // With no start time there is nothing to count from, so the result is 0.
            if (!RemainingAt.HasValue) return 0;
            var now = DateTimeOffset.Now;
            // d is when the supply runs out: RemainingAt = three days ago and Remaining = 10 gives
            // d = seven days from now.
            var d = RemainingAt.Value.AddDays(Remaining);

            // A run-out time already past gives 0. Otherwise any part of a day counts as a full
            // day: 6.2 days left returns 7, and exactly 7 days returns 7.
            return (int)Math.Max(0, d < now ? 0 : Math.Ceiling(d.Subtract(now).TotalDays));
        }
    }

    public record FinishTakingMedicationRequestDTO
    {
        public string CustomerMedicationId { get; set; }
        public bool RemoveCompletely { get; set; }
    }

    public record RestoreMedicationRequestDTO
    {
        public string CustomerMedicationId { get; set; }
    }

    /// <summary>
    /// Unlike the supply record, RemainingAt here is not nullable, so setting a supply always
    /// carries a start time.
    /// </summary>
    public record SetMedicationSupplyDTO
    {
        public bool Enabled { get; set; }
        public int Remaining { get; set; }
        public int Increment { get; set; }
        public DateTimeOffset RemainingAt { get; set; }
    }
}
