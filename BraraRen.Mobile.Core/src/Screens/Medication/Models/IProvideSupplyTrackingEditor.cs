/*
 * Contract for applying a supply tracking update to a medication view model. It returns an
 * operation outcome carrying a MedicationDTO, and cancellation is optional.
 */
#region

using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Medication;
using BraraRen.Mobile.Core.Helpers.Operation;

#endregion

namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    public interface IProvideSupplyTrackingEditor
    {
        Task<OperationOutcome<MedicationDTO>> DoSupplyTrackingUpdate(MedicationViewModel medication,
            CancellationToken canceller = default);
    }
}
