/*
 * Fetches the customer's medication list through the API, keeps it in the cache under a single
 * key, and wraps the medication and NDSS API calls. The supply, note, generic preference and
 * reminder writes await the API first and then patch the returned medication into the cached list.
 * A later GetCachedMedicationList therefore shows the change without another fetch.
 * FinishTakingMedication and the NDSS calls go straight to the API and leave the cache alone. The
 * patch only touches an entry already in the cached list and never adds one.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using BraraRen.ApiClient;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.DTO.Medication;
using BraraRen.DTO.Ndss;
using Serilog;

namespace BraraRen.Mobile.Core.Services.Medication
{
    public class MedicationService : ServiceBase<MedicationService>, IMedicationService
    {
        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<IMedicationApi>> _medicationApiFactory;

        public MedicationService(Lazy<ILogger> loggerFactory,
                                 Lazy<ICache> cacheFactory,
                                 Lazy<IRefitApiFactory<IMedicationApi>> medicationApiFactory)
            : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _medicationApiFactory = medicationApiFactory;
        }

        public ICache Cache => _cacheFactory.Value;
        public IMedicationApi MedicationApi => _medicationApiFactory.Value.Api;
        
        public Task<GetMedicationListResponseDTO> FetchMedicationList(GetMedicationListRequestDTO request,
                                                                      CancellationToken canceller)
        {
            // Uses the same key that GetCachedMedicationList reads and UpdateCachedMedication
            // rewrites, with a factory that calls the API with the given request and token.
            return Cache
                   .FetchAndCache(CacheKey.ForMedicationList,
                                  () => MedicationApi.GetMedicationList(request, canceller));
        }

        public Task<GetMedicationListResponseDTO> GetCachedMedicationList()
        {
            // Gives null when nothing is cached, so callers must handle a missing list.
            return Cache.GetOrDefault(CacheKey.ForMedicationList, (GetMedicationListResponseDTO)null);
        }

        public async Task<SetMedicationSupplyResponseDTO> SetMedicationSupply(SetMedicationSupplyRequestDTO request,
                                                                              CancellationToken canceller)
        {
            // If the API call throws, the await rethrows before the cache is touched, so the
            // cached list only changes after a successful write.
            var result = await MedicationApi.SetMedicationSupply(request, canceller);
            await UpdateCachedMedication(result.Medication);
            return result;
        }

        public async Task<SetMedicationNoteResponseDTO> SetMedicationNote(SetMedicationNoteRequestDTO request,
                                                                          CancellationToken canceller = default)
        {
            var result = await MedicationApi.SetMedicationNote(request, canceller);
            await UpdateCachedMedication(result.Medication);
            return result;
        }

        public async Task<SetMedicationGenericPreferenceResponseDTO> SetMedicationGenericPreference(SetMedicationGenericPreferenceRequestDTO request,
                                                                                                    CancellationToken canceller = default)
        {
            var result = await MedicationApi.SetMedicationGenericPreference(request, canceller);
            await UpdateCachedMedication(result.Medication);
            return result;
        }

        public async Task<SetMedicationReminderPreferencesResponseDTO> SetMedicationReminderPreferences(SetMedicationReminderPreferencesRequestDTO request,
                                                                                                        CancellationToken canceller = default)
        {
            var result = await MedicationApi.SetMedicationReminderPreferences(request, canceller);
            await UpdateCachedMedication(result.Medication);
            return result;
        }

        /// <summary>
        /// The medication leaves the list, so the next fetch (not a cache patch) brings the list up to date.
        /// </summary>
        public Task<FinishTakingMedicationResponseDTO> FinishTakingMedication(FinishTakingMedicationRequestDTO request,
                                                                              CancellationToken canceller = default)
        {
            return MedicationApi.FinishTakingMedication(request, canceller);
        }

        /// <summary>
        /// Keeps the cached list in step with a medication the API has just returned, without a
        /// fresh fetch.
        /// </summary>
        private async Task UpdateCachedMedication(MedicationDTO medication)
        {
            var currentMedicationList = await GetCachedMedicationList();
            // A missing list or Medications collection yields null through the null-conditional
            // chain, and only the first match by CustomerMedicationId is taken. Example: with
            // cached ids A, B, C and a returned B carrying a new note, B is found here and
            // replaced below; a returned id D finds nothing, and the cache stays as it was.
            var cached = currentMedicationList?.Medications?.FirstOrDefault(x => x.CustomerMedicationId == medication.CustomerMedicationId);

            if (cached is not null)
            {
                // DynamicData's Replace puts the new item where the old one was, so list order is
                // kept, and the changed list is then written back under the same key.
                currentMedicationList.Medications.Replace(cached, medication);
                await Cache.Insert(CacheKey.ForMedicationList, currentMedicationList);
            }
        }

        public Task<SetNdssNumberResponseDTO> SetNdssNumber(SetNdssNumberRequestDTO request, CancellationToken canceller)
        {
            return MedicationApi.SetNdssNumber(request, canceller);
        }

        public Task<AddNdssProductToListResponseDTO> AddNdssProductToList(string customerId, string productIdentifier, string productDescription, CancellationToken canceller)
        {
            // Builds the request from the arguments, with productDescription going into Name and
            // productIdentifier into Identifier.
            return MedicationApi.AddNdssProductToList(new AddNdssProductToListRequestDTO
            {
                CustomerId = customerId,
                Identifier = productIdentifier,
                Name = productDescription
            }, canceller);
        }

        public Task<RemoveNdssProductFromListResponseDTO> RemoveNdssProductFromList(string customerId, string productIdentifier, CancellationToken canceller)
        {
            return MedicationApi.RemoveNdssProductFromList(new RemoveNdssProductFromListRequestDTO
            {
                CustomerId = customerId,
                Identifier = productIdentifier
            }, canceller);
        }
        
        public class CacheKey
        {
            /// <summary>
            /// This single key is shared by the fetch, the cached read and the patch.
            /// </summary>
            public static string ForMedicationList => "medication.medicationlist";
        }
    }
}
