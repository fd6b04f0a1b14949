/*
 * Holds one customer medication's details and ordering state, and exposes them through IProcurable
 * with explicit interface members. HasEscriptAvailable picks both the order item kind and the
 * source label. The interface's Source and SourceIdentifier return different values from the
 * public properties of the same names, so callers see different values depending on whether they
 * read through the interface or the record.
 */
using BraraRen.DTO.Markers;
using NodaTime;
using ShoppingApi.Shared.Enum;
using System;
using System.Collections.Generic;

namespace BraraRen.DTO.Medication
{
    public record MedicationDTO : IProcurable
    {
        public string CustomerId { get; set; }
        public string CustomerMedicationId { get; set; }
        public bool Disabled { get; set; }
        public DateTimeOffset? DisabledAt { get; set; }
        public string BrandName { get; set; }
        public string OtherName { get; set; }
        public string Source { get; set; }
        public string SourceIdentifier { get; set; }
        public int RepeatsRemaining { get; set; }
        public string Directions { get; set; }
        public bool Substitutable { get; set; }
        public bool HasEscriptAvailable { get; set; }

        public bool DueForOrder { get; set; }
        public ProcurableState ProcurableState { get; set; }
        public string ProcurableStateDescription { get; set; }
        public string ProcurementCode { get; set; }
        public string Note { get; set; }
        public CustomerMedicationScriptDTO ProcurementScript { get; set; }
        public CustomerMedicationReminderDTO Reminder { get; set; }
        public CustomerMedicationSupplyDTO Supply { get; set; }
        public ICollection<CustomerMedicationIdentifierDTO> Identifiers { get; set; }
        public ICollection<CustomerMedicationScriptDTO> Scripts { get; set; }
        public ICollection<StoreDTO> AvailableToOrderAt { get; set; }
        public ICollection<CustomerMedicationInformationBadge> Badges { get; set; }

        /// <summary>
        /// Collections start empty so they are never null on a new instance.
        /// </summary>
        public MedicationDTO()
        {
            // Identifiers and Scripts are HashSets, so duplicates are dropped by the element
            // type's default equality.
            Identifiers = new HashSet<CustomerMedicationIdentifierDTO>();
            Scripts = new HashSet<CustomerMedicationScriptDTO>();
            AvailableToOrderAt = new List<StoreDTO>();
            Badges = new List<CustomerMedicationInformationBadge>();
        }

        string IProcurable.Name => BrandName;
        /// <summary>
        /// With an escript available, the item is MedicationToken; otherwise it is Medication.
        /// </summary>
        OrderItemKind IProcurable.Kind => HasEscriptAvailable ? OrderItemKind.MedicationToken : OrderItemKind.Medication;
        string IProcurable.Source => HasEscriptAvailable ? "token_script" : "paper_script";
        string IProcurable.SourceIdentifier => ProcurementCode;
        /// <summary>
        /// This uses the public Source and SourceIdentifier, not the interface versions above. For
        /// example, Source "x" and SourceIdentifier "123" give "x.123", and a null part becomes
        /// empty.
        /// </summary>
        string IProcurable.QualifiedIdentifier => Source + "." + SourceIdentifier;
    }
}
