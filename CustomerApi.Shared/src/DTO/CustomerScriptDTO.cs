using System;
using System.Collections.Generic;

namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Carries one prescription script of a customer medication. Nullable reference members may
    /// arrive unset, and Identifiers defaults to an empty set rather than null, so callers can
    /// enumerate it without a null check. SuppliedOn stays null until the script is supplied, while
    /// PrescribedOn, being a non-nullable value type, defaults to the minimum DateTimeOffset when
    /// missing from the payload.
    /// </summary>
    public class CustomerScriptDTO
    {
        /// <summary>
        /// The database ID of the customer script.
        /// </summary>
        public string? CustomerScriptId { get; set; }

        /// <summary>
        /// Foreign key to the trade product pack.
        /// 
        /// This identifier is known as "sct_trade_product_pack_identifier"
        /// </summary>
        public string? MedicationId { get; set; }

        /// <summary>
        /// Foreign key to the customer.
        /// </summary>
        public string? CustomerId { get; set; }

        /// <summary>
        /// The customer medication this script belongs to.
        /// </summary>
        public CustomerMedicationDTO? CustomerMedication { get; set; }

        /// <summary>
        /// Name of the product (as prescribed on this script).
        /// </summary>
        public string? ProductName { get; set; }

        /// <summary>
        /// Directions for the use of the medication.
        /// </summary>
        public string? Directions { get; set; }

        /// <summary>
        /// State of the script (e.g. supplied, active, expired).
        /// </summary>
        public string? State { get; set; }

        /// <summary>
        /// Repeats on this script.
        /// </summary>
        public int Repeats { get; set; }

        /// <summary>
        /// Date the script was prescribed.
        /// </summary>
        public DateTimeOffset PrescribedOn { get; set; }

        /// <summary>
        /// Date the script was supplied (if supplied).
        /// </summary>
        public DateTimeOffset? SuppliedOn { get; set; }

        /// <summary>
        /// Identifiers of this script.
        /// </summary>
        public ICollection<CustomerScriptIdentifierDTO> Identifiers { get; set; } = new HashSet<CustomerScriptIdentifierDTO>();
    }
}
