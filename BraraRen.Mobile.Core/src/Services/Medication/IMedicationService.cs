/*
 * Declares the medication calls: a fetched or a cached medication list, and per-medication updates
 * to supply, note, generic preference, reminders and finishing a medication. SetMedicationSupply,
 * SetNdssNumber and the two NDSS product calls require a token, while the others default it. The
 * NDSS product calls take plain customer and product strings instead of a request DTO. The cached
 * read takes no argument.
 */
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Medication;
using BraraRen.DTO.Ndss;

namespace BraraRen.Mobile.Core.Services.Medication
{
    /// <summary>
    /// Medication list and per-medication settings; the single-item calls keep the cached list in
    /// step with the medication the server returns.
    /// </summary>
    public interface IMedicationService
    {
        Task<GetMedicationListResponseDTO> FetchMedicationList(GetMedicationListRequestDTO request, CancellationToken canceller = default);
        Task<GetMedicationListResponseDTO> GetCachedMedicationList();
        Task<SetMedicationSupplyResponseDTO> SetMedicationSupply(SetMedicationSupplyRequestDTO request, CancellationToken canceller);
        Task<SetMedicationNoteResponseDTO> SetMedicationNote(SetMedicationNoteRequestDTO request, CancellationToken canceller = default);
        Task<SetMedicationGenericPreferenceResponseDTO> SetMedicationGenericPreference(SetMedicationGenericPreferenceRequestDTO request, CancellationToken canceller = default);
        Task<SetMedicationReminderPreferencesResponseDTO> SetMedicationReminderPreferences(SetMedicationReminderPreferencesRequestDTO request, CancellationToken canceller = default);
        Task<FinishTakingMedicationResponseDTO> FinishTakingMedication(FinishTakingMedicationRequestDTO request, CancellationToken canceller = default);
        Task<SetNdssNumberResponseDTO> SetNdssNumber(SetNdssNumberRequestDTO request, CancellationToken canceller);
        Task<AddNdssProductToListResponseDTO> AddNdssProductToList(string customerId, string productIdentifier, string productDescription, CancellationToken canceller);
        Task<RemoveNdssProductFromListResponseDTO> RemoveNdssProductFromList(string customerId, string productIdentifier, CancellationToken canceller);
    }
}
