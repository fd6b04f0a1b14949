// Client of IMedicationApi in the form of the checked-in clients beside it, which lack one for it:
// each call hands its arguments to the request builder Refit makes for the interface.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Medication;
using BraraRen.DTO.Ndss;

namespace Refit.Implementation
{
    static partial class Generated
    {
        [global::BraraRen.ApiClientRefitInternalGenerated.Preserve]
        private class BraraRenApiClientIMedicationApi : global::BraraRen.ApiClient.IMedicationApi
        {
            readonly IRequestBuilder requestBuilder;

            public HttpClient Client { get; }

            public BraraRenApiClientIMedicationApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            Task<TResponse> Send<TRequest, TResponse>(string method, TRequest request, CancellationToken canceller) =>
                (Task<TResponse>)requestBuilder.BuildRestResultFuncForMethod(method, new[] { typeof(TRequest), typeof(CancellationToken) })(Client, new object[] { request, canceller });

            public Task<GetMedicationListResponseDTO> GetMedicationList(GetMedicationListRequestDTO request, CancellationToken canceller) =>
                Send<GetMedicationListRequestDTO, GetMedicationListResponseDTO>(nameof(GetMedicationList), request, canceller);

            public Task<FinishTakingMedicationResponseDTO> FinishTakingMedication(FinishTakingMedicationRequestDTO request, CancellationToken canceller) =>
                Send<FinishTakingMedicationRequestDTO, FinishTakingMedicationResponseDTO>(nameof(FinishTakingMedication), request, canceller);

            public Task<RestoreMedicationResponseDTO> RestoreMedication(RestoreMedicationRequestDTO request, CancellationToken canceller) =>
                Send<RestoreMedicationRequestDTO, RestoreMedicationResponseDTO>(nameof(RestoreMedication), request, canceller);

            public Task<SetMedicationGenericPreferenceResponseDTO> SetMedicationGenericPreference(SetMedicationGenericPreferenceRequestDTO request, CancellationToken canceller) =>
                Send<SetMedicationGenericPreferenceRequestDTO, SetMedicationGenericPreferenceResponseDTO>(nameof(SetMedicationGenericPreference), request, canceller);

            public Task<SetMedicationReminderPreferencesResponseDTO> SetMedicationReminderPreferences(SetMedicationReminderPreferencesRequestDTO request, CancellationToken canceller) =>
                Send<SetMedicationReminderPreferencesRequestDTO, SetMedicationReminderPreferencesResponseDTO>(nameof(SetMedicationReminderPreferences), request, canceller);

            public Task<GetMedicationResponseDTO> GetMedication(GetMedicationRequestDTO request, CancellationToken canceller) =>
                Send<GetMedicationRequestDTO, GetMedicationResponseDTO>(nameof(GetMedication), request, canceller);

            public Task<SetMedicationSupplyResponseDTO> SetMedicationSupply(SetMedicationSupplyRequestDTO request, CancellationToken canceller) =>
                Send<SetMedicationSupplyRequestDTO, SetMedicationSupplyResponseDTO>(nameof(SetMedicationSupply), request, canceller);

            public Task<SetMedicationNoteResponseDTO> SetMedicationNote(SetMedicationNoteRequestDTO request, CancellationToken canceller) =>
                Send<SetMedicationNoteRequestDTO, SetMedicationNoteResponseDTO>(nameof(SetMedicationNote), request, canceller);

            public Task<GetNdssProductListResponseDTO> GetNdssProductList(GetNdssProductListRequestDTO request, CancellationToken canceller) =>
                Send<GetNdssProductListRequestDTO, GetNdssProductListResponseDTO>(nameof(GetNdssProductList), request, canceller);

            public Task<SetNdssNumberResponseDTO> SetNdssNumber(SetNdssNumberRequestDTO request, CancellationToken canceller) =>
                Send<SetNdssNumberRequestDTO, SetNdssNumberResponseDTO>(nameof(SetNdssNumber), request, canceller);

            public Task<AddNdssProductToListResponseDTO> AddNdssProductToList(AddNdssProductToListRequestDTO request, CancellationToken canceller) =>
                Send<AddNdssProductToListRequestDTO, AddNdssProductToListResponseDTO>(nameof(AddNdssProductToList), request, canceller);

            public Task<RemoveNdssProductFromListResponseDTO> RemoveNdssProductFromList(RemoveNdssProductFromListRequestDTO request, CancellationToken canceller) =>
                Send<RemoveNdssProductFromListRequestDTO, RemoveNdssProductFromListResponseDTO>(nameof(RemoveNdssProductFromList), request, canceller);
        }
    }
}
