/*
 * Declares a Refit client for medication records and NDSS product lists, covering reads, status
 * changes, preferences, supply, notes and list edits. Refit supplies the implementation: each
 * method sends its request object as the body of an HTTP POST to its route, relative to the
 * client's base address, and deserializes the reply into the matching response type. Every call,
 * reads included, uses POST.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;
using BraraRen.ApiClient.Base;
using BraraRen.DTO.Medication;
using BraraRen.DTO.Ndss;

namespace BraraRen.ApiClient
{
    public interface IMedicationApi : IAuthenticatedApi
    {
        /// <summary>
        /// Cancelling the token aborts the pending HTTP request; the default token never cancels.
        /// </summary>
        [Post("/get-medication-list")]
        Task<GetMedicationListResponseDTO> GetMedicationList(GetMedicationListRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// A non-success HTTP status surfaces as a Refit exception from the awaited task, not as a
        /// response object.
        /// </summary>
        [Post("/finish-taking-medication")]
        Task<FinishTakingMedicationResponseDTO> FinishTakingMedication(FinishTakingMedicationRequestDTO request, CancellationToken canceller = default);

        [Post("/restore-medication")]
        Task<RestoreMedicationResponseDTO> RestoreMedication(RestoreMedicationRequestDTO request, CancellationToken canceller = default);

        [Post("/set-medication-generic-preference")]
        Task<SetMedicationGenericPreferenceResponseDTO> SetMedicationGenericPreference(SetMedicationGenericPreferenceRequestDTO request, CancellationToken canceller = default);

        [Post("/set-medication-reminder-preferences")]
        Task<SetMedicationReminderPreferencesResponseDTO> SetMedicationReminderPreferences(SetMedicationReminderPreferencesRequestDTO request, CancellationToken canceller = default);

        [Post("/get-medication")]
        Task<GetMedicationResponseDTO> GetMedication(GetMedicationRequestDTO request, CancellationToken canceller = default);

        [Post("/set-medication-supply")]
        Task<SetMedicationSupplyResponseDTO> SetMedicationSupply(SetMedicationSupplyRequestDTO request, CancellationToken canceller = default);

        [Post("/set-medication-note")]
        Task<SetMedicationNoteResponseDTO> SetMedicationNote(SetMedicationNoteRequestDTO request, CancellationToken canceller = default);

        /// <summary>
        /// The NDSS product methods share this client with the medication methods, so they go to
        /// the same base address.
        /// </summary>
        [Post("/get-ndss-product-list")]
        Task<GetNdssProductListResponseDTO> GetNdssProductList(GetNdssProductListRequestDTO request, CancellationToken canceller = default);

        [Post("/set-ndss-number")]
        Task<SetNdssNumberResponseDTO> SetNdssNumber(SetNdssNumberRequestDTO request, CancellationToken canceller = default);

        [Post("/add-ndss-product-to-list")]
        Task<AddNdssProductToListResponseDTO> AddNdssProductToList(AddNdssProductToListRequestDTO request, CancellationToken canceller = default);

        [Post("/remove-ndss-product-from-list")]
        Task<RemoveNdssProductFromListResponseDTO> RemoveNdssProductFromList(RemoveNdssProductFromListRequestDTO request, CancellationToken canceller = default);
    }
}
