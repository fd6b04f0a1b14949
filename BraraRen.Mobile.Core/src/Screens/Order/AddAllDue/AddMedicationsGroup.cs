using System.Runtime.CompilerServices;
namespace BraraRen.Mobile.Core.Screens.Order.AddAllDue
{
    /// <summary>
    /// Record to explain why a given med will or will not be added to an order when "Add All Due Medications"
    /// button is pressed.
    /// </summary>
    public record AddMedicationsGroup(BraraRen.DTO.Medication.CustomerStubDTO Customer, AddMedsToOrderMedicationStatus Status);
}
