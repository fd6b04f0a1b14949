// Client of IMedicationApi, which the checked-in clients beside it lack (see RequestBuilderClient).
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Medication;
using BraraRen.DTO.Ndss;

namespace Refit.Implementation
{
    static partial class Generated
    {
        /// <summary>
        /// Implements the medication and NDSS calls of one interface; no method does its own HTTP
        /// work, and each one only names itself and its types for Send in RequestBuilderClient.
        /// </summary>
        [global::BraraRen.ApiClientRefitInternalGenerated.Preserve]
        private class BraraRenApiClientIMedicationApi : RequestBuilderClient, global::BraraRen.ApiClient.IMedicationApi
        {
            /// <summary>
            /// The HttpClient is kept by the base and handed to every function the request builder
            /// builds, so this client's base address and handler shape each request sent.
            /// </summary>
            public BraraRenApiClientIMedicationApi(HttpClient client, IRequestBuilder requestBuilder) : base(client, requestBuilder)
            {
            }

            /// <summary>
            /// Trace: Send("GetMedicationList", request, canceller) asks the builder for the method
            /// with parameters (GetMedicationListRequestDTO, CancellationToken), calls the result
            /// with Client and {request, canceller}, and casts it to
            /// Task&lt;GetMedicationListResponseDTO&gt;; if the interface returns another type,
            /// that cast throws InvalidCastException.
            /// </summary>
            public Task<GetMedicationListResponseDTO> GetMedicationList(GetMedicationListRequestDTO request, CancellationToken canceller) =>
                Send<GetMedicationListRequestDTO, GetMedicationListResponseDTO>(nameof(GetMedicationList), request, canceller);

            /// <summary>
            /// nameof keeps the looked-up name in step with this method's name, which must also be
            /// the interface method's name, or the builder finds no method to build.
            /// </summary>
            public Task<FinishTakingMedicationResponseDTO> FinishTakingMedication(FinishTakingMedicationRequestDTO request, CancellationToken canceller) =>
                Send<FinishTakingMedicationRequestDTO, FinishTakingMedicationResponseDTO>(nameof(FinishTakingMedication), request, canceller);

            /// <summary>
            /// The generic arguments must repeat the interface's parameter and return types
            /// exactly, as they serve both for the method lookup and for the cast of the result.
            /// </summary>
            public Task<RestoreMedicationResponseDTO> RestoreMedication(RestoreMedicationRequestDTO request, CancellationToken canceller) =>
                Send<RestoreMedicationRequestDTO, RestoreMedicationResponseDTO>(nameof(RestoreMedication), request, canceller);

            /// <summary>
            /// The canceller is passed through unchanged as the second argument, so cancelling it
            /// reaches the request the built function sends.
            /// </summary>
            public Task<SetMedicationGenericPreferenceResponseDTO> SetMedicationGenericPreference(SetMedicationGenericPreferenceRequestDTO request, CancellationToken canceller) =>
                Send<SetMedicationGenericPreferenceRequestDTO, SetMedicationGenericPreferenceResponseDTO>(nameof(SetMedicationGenericPreference), request, canceller);

            /// <summary>
            /// Same path as GetMedicationList.
            /// </summary>
            public Task<SetMedicationReminderPreferencesResponseDTO> SetMedicationReminderPreferences(SetMedicationReminderPreferencesRequestDTO request, CancellationToken canceller) =>
                Send<SetMedicationReminderPreferencesRequestDTO, SetMedicationReminderPreferencesResponseDTO>(nameof(SetMedicationReminderPreferences), request, canceller);

            /// <summary>
            /// Same path as GetMedicationList.
            /// </summary>
            public Task<GetMedicationResponseDTO> GetMedication(GetMedicationRequestDTO request, CancellationToken canceller) =>
                Send<GetMedicationRequestDTO, GetMedicationResponseDTO>(nameof(GetMedication), request, canceller);

            /// <summary>
            /// Same path as GetMedicationList.
            /// </summary>
            public Task<SetMedicationSupplyResponseDTO> SetMedicationSupply(SetMedicationSupplyRequestDTO request, CancellationToken canceller) =>
                Send<SetMedicationSupplyRequestDTO, SetMedicationSupplyResponseDTO>(nameof(SetMedicationSupply), request, canceller);

            /// <summary>
            /// Same path as GetMedicationList.
            /// </summary>
            public Task<SetMedicationNoteResponseDTO> SetMedicationNote(SetMedicationNoteRequestDTO request, CancellationToken canceller) =>
                Send<SetMedicationNoteRequestDTO, SetMedicationNoteResponseDTO>(nameof(SetMedicationNote), request, canceller);

            /// <summary>
            /// The NDSS calls take DTOs from another namespace but belong to the same interface, so
            /// they go through the same builder and HttpClient.
            /// </summary>
            public Task<GetNdssProductListResponseDTO> GetNdssProductList(GetNdssProductListRequestDTO request, CancellationToken canceller) =>
                Send<GetNdssProductListRequestDTO, GetNdssProductListResponseDTO>(nameof(GetNdssProductList), request, canceller);

            /// <summary>
            /// Same path as GetNdssProductList.
            /// </summary>
            public Task<SetNdssNumberResponseDTO> SetNdssNumber(SetNdssNumberRequestDTO request, CancellationToken canceller) =>
                Send<SetNdssNumberRequestDTO, SetNdssNumberResponseDTO>(nameof(SetNdssNumber), request, canceller);

            /// <summary>
            /// Same path as GetNdssProductList.
            /// </summary>
            public Task<AddNdssProductToListResponseDTO> AddNdssProductToList(AddNdssProductToListRequestDTO request, CancellationToken canceller) =>
                Send<AddNdssProductToListRequestDTO, AddNdssProductToListResponseDTO>(nameof(AddNdssProductToList), request, canceller);

            /// <summary>
            /// Same path as GetNdssProductList.
            /// </summary>
            public Task<RemoveNdssProductFromListResponseDTO> RemoveNdssProductFromList(RemoveNdssProductFromListRequestDTO request, CancellationToken canceller) =>
                Send<RemoveNdssProductFromListRequestDTO, RemoveNdssProductFromListResponseDTO>(nameof(RemoveNdssProductFromList), request, canceller);
        }
    }
}
