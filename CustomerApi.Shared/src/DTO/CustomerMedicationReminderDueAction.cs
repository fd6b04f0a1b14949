/*
 * Record implementing ITokenAction that names a customer, a store and a list of medication
 * alongside an action kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CustomerApi.Shared.Enums;

namespace CustomerApi.Shared.DTO
{
    public record CustomerMedicationReminderDueAction:ITokenAction
    {
        public string CustomerId { get; set; } = default!;
        public string StoreId { get; set; } = default!;
        /// <summary>
        /// Starts as an empty list, so items can be added without a null check.
        /// </summary>
        public ICollection<string> Medication { get; set; } = new List<string>();
        public TokenActionKind Action { get; set; }
    }
}
