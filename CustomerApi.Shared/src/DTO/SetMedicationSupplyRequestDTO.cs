/*
 * Sets supply tracking for one customer medication: an enabled flag, remaining amount, increment
 * and timestamp.
 */
using System;

namespace CustomerApi.Shared.DTO
{
    public class SetMedicationSupplyRequestDTO
    {
        /// <summary>
        /// The medication that this request accesses.
        /// </summary>
        public string? CustomerMedicationId { get; set; }

        public bool Enabled { get; set; }
        public int Remaining{ get; set; }
        public int Increment { get; set; }
        public DateTimeOffset RemainingAt { get; set; }
    }
}
