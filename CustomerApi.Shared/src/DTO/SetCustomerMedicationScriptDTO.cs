/*
 * Holds one script's dates, repeats remaining, expiry flag and update time.
 */
using System;

namespace CustomerApi.Shared.DTO
{
    public class SetCustomerMedicationScriptDTO
    {
        public DateTime? DispensedOn { get; set; }
        /// <summary>
        /// Plain DateTime, unlike the DateTimeOffset UpdatedAt.
        /// </summary>
        public DateTime PrescribedOn { get; set; }
        public int RepeatsRemaining { get; set; }
        public bool Expired { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
    }
}
