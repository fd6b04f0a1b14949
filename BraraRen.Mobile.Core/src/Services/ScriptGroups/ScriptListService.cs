/*
 * Serves the customer's prescription list from the prescription API and keeps a cached copy under
 * CacheKey.ForScriptList. Fetch calls go through ICache.FetchAndCache, while archive, remove,
 * restore and option changes go straight to the API and leave the cache untouched.
 * ScriptIsEarlyForReorder never calls the API: it finds the script's group in whatever the cache
 * holds, so it can return true only after a list has been cached. A separate cache entry holds the
 * user's chosen list sort as a string.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.ApiClient;
using BraraRen.DTO.Prescription;
using NodaTime;
using Serilog;

namespace BraraRen.Mobile.Core.Services.ScriptGroups
{
    public class ScriptListService : ServiceBase<ScriptListService>,
                                     IScriptListService
    {
        private readonly Lazy<ICache> _cacheFactory;
        private readonly Lazy<IRefitApiFactory<IPrescriptionApi>> _prescriptionApiFactory;

        public ScriptListService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IRefitApiFactory<IPrescriptionApi>> prescriptionApiFactory
        ) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _prescriptionApiFactory = prescriptionApiFactory;
        }

        public ICache Cache => _cacheFactory.Value;

        public IPrescriptionApi PrescriptionApi => _prescriptionApiFactory.Value.Api;

        public Task<GetCustomerPrescriptionsResponseDTO> GetCachedCustomerPrescriptions()
            => Cache.GetOrDefault(CacheKey.ForScriptList, default(GetCustomerPrescriptionsResponseDTO));

        public Task<GetCustomerPrescriptionsResponseDTO> FetchCustomerPrescriptions(GetCustomerPrescriptionsRequestDTO request, CancellationToken canceller)
            => Cache.FetchAndCache(CacheKey.ForScriptList,
                                   () => PrescriptionApi.GetCustomerPrescriptions(request, canceller),
                                   canceller: canceller);

        /// <summary>
        /// Bypasses the cache: the result is neither read from it nor written to it, so
        /// GetCachedCustomerPrescriptions keeps returning the earlier copy.
        /// </summary>
        public Task<GetCustomerPrescriptionsResponseDTO> FetchCustomerPrescriptionsWithoutCache(GetCustomerPrescriptionsRequestDTO request, CancellationToken canceller)
            => PrescriptionApi.GetCustomerPrescriptions(request, canceller);

        public Task<ArchiveCustomerPrescriptionResponseDTO> ArchiveCustomerPrescription(ArchiveCustomerPrescriptionRequestDTO request, CancellationToken canceller)
            => PrescriptionApi.ArchiveCustomerPrescription(request, canceller);

        public Task<RemoveCustomerPrescriptionResponseDTO> RemoveCustomerPrescription(RemoveCustomerPrescriptionRequestDTO request, CancellationToken canceller)
            => PrescriptionApi.RemoveCustomerPrescription(request, canceller);

        public Task<RestoreCustomerPrescriptionResponseDTO> RestoreCustomerPrescription(RestoreCustomerPrescriptionRequestDTO request, CancellationToken canceller)
            => PrescriptionApi.RestoreCustomerPrescription(request, canceller);

        public Task<SetCustomerPrescriptionGroupOptionsResponseDTO> SetCustomerPrescriptionGroupOptions(SetCustomerPrescriptionGroupOptionsRequestDTO request, CancellationToken canceller)
            => PrescriptionApi.SetCustomerPrescriptionGroupOptions(request, canceller);

        public Task<SetCustomerPrescriptionAslVisibilityResponseDTO> SetCustomerPrescriptionAslVisibility(SetCustomerPrescriptionAslVisibilityRequestDTO request, CancellationToken canceller)
            => PrescriptionApi.SetCustomerPrescriptionAslVisibility(request, canceller);

        public async Task<bool> ScriptIsEarlyForReorder(string prescriptionId, LocalDate? maybeAsAt)
        {
            // Without an as-at date, today's date comes from the device's local clock.
            var dt = maybeAsAt ?? LocalDate.FromDateTime(DateTime.Now);
            var group = await GetGroupForScript(prescriptionId, CancellationToken.None);
            // A missing group, a missing supply interval and a missing last supply date all give
            // false.
            if (group is null) return false;
            if (group.MinimumSupplyInterval is not int interval) return false;
            if (group.Current.ProvidedOn is not LocalDate providedOn) return false;

            // For example, a last supply 10 days before the as-at date with an interval of 14 puts
            // the minimum date 4 days ahead, so the result is true. From the 14th day onward it is
            // false.
            var minReorderDate = providedOn.PlusDays(interval);
            return dt < minReorderDate;
        }

        private async Task<AppPrescriptionGroupDTO> GetGroupForScript(string scriptId, CancellationToken ct)
        {
            var resp = await GetCachedCustomerPrescriptions();
            // A null response or an empty patient list gives null, which ScriptIsEarlyForReorder
            // turns into false.
            if (resp is null || !resp.Patients.Any()) return null;
            var allGroups = resp.Patients.SelectMany(p => p.Prescriptions).Concat(resp.Patients.SelectMany(p => p.Prescriptions)).ToList();
            // A group matches when any prescription in any of its chains has the given id, and the
            // first matching group is returned.
            return allGroups.FirstOrDefault(x => x.Chains.Any(c => c.Prescriptions.Any(s => s.PrescriptionId == scriptId)));
        }

        /// <summary>
        /// Stored as a plain string under its own key, separate from the prescription list.
        /// </summary>
        public async Task SetCachedScriptListSort(string sortBy)
            => await Cache.Insert(CacheKey.ScriptListSort, sortBy);

        public async Task<string> GetCachedScriptListSort()
            => await Cache.GetOrDefault<string>(CacheKey.ScriptListSort);

        /// <summary>
        /// Both keys use the scripts. prefix; changing one means entries already stored under the
        /// old value are not found by these methods.
        /// </summary>
        public static class CacheKey
        {
            public const string ForScriptList = "scripts.list";

            public static string ScriptListSort => "scripts.sort";
        }
    }
}
