using CustomerApi.Shared.Enums;
namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Identifies a medication to add. MedicationIdentifierType defaults to ElectronicScript when
    /// omitted, since that member is zero.
    /// </summary>
    public class AddCustomerMedicationRequestDTO
    {
        /// <summary>
        /// The identifier of the medication, of the kind given by MedicationIdentifierType.
        /// </summary>
        public string? MedicationIdentifier { get; set; }
        /// <summary>
        /// Which type of identifier is this.
        /// </summary>
        public MedicationIdentifierType MedicationIdentifierType { get; set; }

    }
}
