/*
 * Carries one customer prescription script: product, directions, repeats, dates, the nested
 * medication, and any number of kind/value identifiers.
 */
using System;
using System.Collections.Generic;
using NodaTime;
using BraraRen.DTO.Markers;

namespace BraraRen.DTO.Medication
{
    public class CustomerScriptDTO
    {
        public string CustomerScriptId { get; set; }
        public string CustomerId { get; set; }
        public string MedicationId { get; set; }
        public string ProductName { get; set; }
        public string Directions { get; set; }
        public string State { get; set; }
        public int Repeats { get; set; }
        public DateTimeOffset PrescribedOn { get; set; }
        public DateTimeOffset? SuppliedOn { get; set; }
        public MedicationDTO CustomerMedication { get; set; }

        /// <summary>
        /// Starts empty so callers can add without a null check; the identifier class keeps
        /// reference equality, so duplicate Kind/Value pairs are both stored.
        /// </summary>
        public ICollection<CustomerScriptIdentifierDTO> Identifiers { get; set; } = new HashSet<CustomerScriptIdentifierDTO>();
    }

    public class CustomerScriptIdentifierDTO
    {
        public string Kind { get; set; }
        public string Value { get; set; }
    }
}
