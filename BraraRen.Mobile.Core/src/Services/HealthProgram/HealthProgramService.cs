/*
 * Wraps the health program API for the mobile client, adding a cache layer for summaries,
 * dashboards, measurements and program content. GetCached methods only read the cache; the
 * matching Fetch methods call the API through Cache.FetchAndCache under the same CacheKey value,
 * so a later cached read returns the stored fetch result. Invitations, measurement writes, content
 * completion, status, migration and time travel go straight to the API. DoTimeTravelDialog loads a
 * program's dashboard and content, cache first, offers two time-travel choices and sends the
 * chosen offset to the server. The cache, dialog service and API factory are Lazy and are only
 * resolved when their property is first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using Prism.AppModel;
using Serilog;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.HealthProgram
{
    public class HealthProgramService: ServiceBase<HealthProgramService>, IHealthProgramService
    {
        /// <summary>
        /// One entry in the time travel menu: text is the label shown to the user, and action runs
        /// only if this entry is the one chosen.
        /// </summary>
        public record TimeTravelOption(string text, Func<Task> action);

        /// <summary>
        /// Lazy wrappers let the service be constructed without building the cache, dialog service
        /// or API client; each one is resolved on first use of its property below.
        /// </summary>
        readonly Lazy<ICache> _cacheFactory;
        readonly Lazy<IMobileDialogService> _dialogServiceFactory;
        readonly Lazy<IRefitApiFactory<IHealthProgramApi>> _healthProgramApi;

        public ICache Cache => _cacheFactory.Value;
        public IMobileDialogService DialogService => _dialogServiceFactory.Value;
        /// <summary>
        /// The factory is resolved once by Lazy, but its Api property is read again on every
        /// access.
        /// </summary>
        public IHealthProgramApi HealthProgramApi => _healthProgramApi.Value.Api;
        
        /// <summary>
        /// Cache keys per data kind. Dashboard and content keys embed the program instance id, so
        /// instance "abc" stores its dashboard under "healthprograms.abc.dashboard" and does not
        /// share an entry with another instance. Measurement keys embed the kind instead.
        /// </summary>
        public static class CacheKey
        {
            public const string ForHealthProgramsSummary =
                "healthprograms.summary";
            public static string ForUserMeasurements(string kind) =>
                $"healthprograms.measurements.{kind}";
            public static string ForHealthProgramDashboard(
                string healthProgramInstanceId) =>
                $"healthprograms.{healthProgramInstanceId}.dashboard";


            public static string ForUserProgramContent(
                string healthProgramInstanceId) =>
                $"healthprograms.{healthProgramInstanceId}.content";
        }
        
        public HealthProgramService(
            Lazy<ILogger> loggerFactory,
            Lazy<ICache> cacheFactory,
            Lazy<IMobileDialogService> dialogServiceFactory,
            Lazy<IRefitApiFactory<IHealthProgramApi>> healthProgramApi
        ) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _dialogServiceFactory = dialogServiceFactory;
            _healthProgramApi = healthProgramApi;
        }
        
        public Task<SetCustomerInvitationResponseResponse>
            SetCustomerInvitationResponse(
            SetCustomerInvitationResponseRequest request,
            CancellationToken ct)
            => HealthProgramApi.SetCustomerInvitationResponse(request, ct);

        public Task<GetCustomerHealthProgramInvitationResponse>
            GetCustomerHealthProgramInvitation(
                string invitationId,
                CancellationToken ct) => HealthProgramApi
            .GetCustomerHealthProgramInvitation(
                new GetCustomerHealthProgramInvitationRequest
                {
                    InvitationId = invitationId
                }, ct);

        /// <summary>
        /// Reads only the cache and makes no network call; DoTimeTravelDialog treats a null result
        /// here as a cache miss.
        /// </summary>
        public Task<GetCustomerHealthProgramSummaryResponse>
            GetCachedHealthProgramsSummary() =>
            Cache.GetOrDefault<GetCustomerHealthProgramSummaryResponse>(
                CacheKey.ForHealthProgramsSummary);

        /// <summary>
        /// The key is fixed, so every summary request shares one cache entry whatever the request
        /// contains; the next fetch overwrites it.
        /// </summary>
        public Task<GetCustomerHealthProgramSummaryResponse>
            FetchHealthProgramsSummary(
                GetCustomerHealthProgramSummaryRequest request,
                CancellationToken ct) => Cache.FetchAndCache(
                CacheKey.ForHealthProgramsSummary,
                () => HealthProgramApi.GetCustomerHealthProgramsSummary(
                    request, ct), null, true, ct);

        public Task<GetCustomerHealthProgramDashboardResponse>
            GetCachedCustomerHealthProgramDashboard(
                string healthProgramInstanceId) => Cache
            .GetOrDefault<GetCustomerHealthProgramDashboardResponse>(
                CacheKey.ForHealthProgramDashboard(healthProgramInstanceId));

        /// <summary>
        /// The key is built from request.InstanceId, which matches the key
        /// GetCachedCustomerHealthProgramDashboard reads for the same instance id.
        /// </summary>
        public Task<GetCustomerHealthProgramDashboardResponse>
            FetchCustomerHealthProgramDashboard(
                GetCustomerHealthProgramDashboardRequest request,
                CancellationToken ct) => Cache.FetchAndCache(
                CacheKey.ForHealthProgramDashboard(request.InstanceId),
                () => HealthProgramApi.GetCustomerHealthProgramDashboard(
                    request, ct), null, true, ct);

        public Task<GetCustomerMeasurementsResponse>
            GetCachedCustomerMeasurements(string kind) =>
            Cache.GetOrDefault<GetCustomerMeasurementsResponse>(
                CacheKey.ForUserMeasurements(kind));

        /// <summary>
        /// Builds the request from kind alone and caches the result under that kind's key.
        /// </summary>
        public Task<GetCustomerMeasurementsResponse>
            FetchCustomerMeasurements(
                string kind,
                CancellationToken ct) => Cache.FetchAndCache(
                CacheKey.ForUserMeasurements(kind),
                () => HealthProgramApi.GetCustomerMeasurements(
                    new() { MeasurementKind = kind }, ct), null, true, ct);
        
        /// <summary>
        /// Not cached; each call goes to the API.
        /// </summary>
        public Task<GetEarliestAndLatestCustomerMeasurementsResponse>
            GetEarliestAndLatestCustomerMeasurements(
                GetEarliestAndLatestCustomerMeasurementsRequest request,
                CancellationToken ct) => HealthProgramApi
            .GetEarliestAndLatestCustomerMeasurements(
                request, ct);

        /// <summary>
        /// Writes go straight to the API and leave the cached measurements entry as it was, so a
        /// fetch is needed to see the new values.
        /// </summary>
        public Task<AddCustomerMeasurementsResponse> AddMeasurements(
            AddCustomerMeasurementsRequest request,
            CancellationToken ct) => HealthProgramApi.AddMeasurements(
                request, ct);

        public Task<GetUserProgramContentResponse>
            GetCachedUserProgramContent(string healthProgramInstanceId) =>
            Cache.GetOrDefault<GetUserProgramContentResponse>(
                CacheKey.ForUserProgramContent(healthProgramInstanceId));
        
        /// <summary>
        /// Keyed by request.ProgramInstanceId, the same id GetCachedUserProgramContent takes.
        /// </summary>
        public Task<GetUserProgramContentResponse>
            FetchUserProgramContent(
                GetUserProgramContentRequest request,
                CancellationToken ct) => Cache.FetchAndCache(
                CacheKey.ForUserProgramContent(request.ProgramInstanceId),
                () => HealthProgramApi.GetUserProgramContent(
                    request, ct), null, true, ct);

        public Task<RecordContentCompletionResponse>
            RecordContentCompletion(
                RecordContentCompletionRequest request,
                CancellationToken ct) => HealthProgramApi
            .RecordContentCompletion(request, ct);

        /// <summary>
        /// Sends the offset to the server without updating the cached dashboard for that instance.
        /// </summary>
        public Task<SetCustomerHealthProgramTimeTravelResponse>
            SetTimeTravel(
                SetCustomerHealthProgramTimeTravelRequest request,
                CancellationToken ct) => HealthProgramApi
            .SetTimeTravel(request, ct);

        /// <summary>
        /// Awaits the API call and discards whatever it returns.
        /// </summary>
        public async Task SetCustomerHealthProgramStatus(
            SetCustomerHealthProgramStatusRequest request,
            CancellationToken ct)
        {
            await HealthProgramApi
                .SetCustomerHealthProgramStatus(request, ct);
        }

        public async Task<MigrateConflictedWeightProgramResponse>
            MigrateConflictedWeightProgram(
                MigrateConflictedWeightProgramRequest request,
                CancellationToken ct)
        {
            return await HealthProgramApi
                .MigrateConflictedWeightProgram(request, ct);
        }

        /// <summary>
        /// Shows the time travel menu for one program instance and runs the chosen action, which
        /// ends in a SetTimeTravel call.
        /// </summary>
        public async Task DoTimeTravelDialog(
            string instanceId, CancellationToken ct)
        {
            // The cached dashboard is used if present; the fetch only runs when the cache returns
            // null, and it also stores the result for later calls.
            var thisDashboard = await GetCachedCustomerHealthProgramDashboard(
                                    instanceId)
                                ?? await
                                    FetchCustomerHealthProgramDashboard(
                                        new()
                                        {
                                            InstanceId = instanceId
                                        }, ct);
            
            // Same cache-first lookup for the content definition, which holds the content sets the
            // second option walks through.
            var thisContent = await GetCachedUserProgramContent(instanceId)
                              ?? await
                                  FetchUserProgramContent(
                                      new()
                                      {
                                          ProgramInstanceId = instanceId
                                      }, ct);

            // TimeTravel may be null when no offset is set, which counts as an offset of 0.
            var timeTravel = thisDashboard.Dashboard.Timing.TimeTravel;
            var currentTimeTravelOffset = timeTravel?.OffsetDays ?? 0;
            // Program day as seen with time travel applied, e.g. OffsettedDayIndex 10 with
            // OffsetDays 3 gives 13; the next-content-set option measures against this.
            var effectiveProgramOffset =
                thisDashboard.Dashboard.Timing.OffsettedDayIndex
                + currentTimeTravelOffset;
            var options = new List<TimeTravelOption>();
            options.Add(new(
                text: "Jump to program day", action: async () =>
                {
                    // The prompt works in 1-based day numbers, so an offset of 0 is shown as "1".
                    var result = await DialogService
                        .DisplayNativePromptAsync(
                        "Jump to day",
                        "Enter the day number to jump to",
                        initialValue:
                        (currentTimeTravelOffset + 1) + "",
                        keyboardType: KeyboardType.Numeric,
                        accept: "OK");

                    // A null result means the user dismissed the prompt, and nothing is sent.
                    if (result == null) return;

                    // Input that isn't a whole number is dropped without any message.
                    if (!int.TryParse(result, out var day)) return;
                    
                    // Converts the 1-based day back to an offset: entering 5 sends OffsetDays 4.
                    var newOffset =
                        day - 1;

                    await SetTimeTravel(new()
                    {
                        InstanceId = instanceId,
                        TimeTravel = new()
                        {
                            OffsetDays = newOffset
                        }
                    }, ct);
                }));
            options.Add(new(
                text: "Jump to next content set", action: async () =>
                {
                    // Finds the content set the user is in now: the latest one starting on or
                    // before the effective day. With sets at 0, 7 and 14 and effective day 10,
                    // that is the set at 7; if the effective day is before every set, none matches
                    // and the alert below is shown.
                    if (thisContent
                        .Definition
                        .Content
                        .ContentSets
                        .OrderBy(x => x.DayOffset)
                        .LastOrDefault(x =>
                            x.DayOffset <= effectiveProgramOffset)
                        is not { } currentContentSet)
                    {
                        await DialogService
                            .DisplayNativeAlertAsync(
                                "Outside of range",
                                "Seems you're outside of the content range already",
                                "OK");
                        return;
                    }

                    // The next set is the first one that starts after the current set, e.g. 7
                    // leads to 14; when the current set is the last one, the alert below is shown.
                    if (thisContent
                            .Definition
                            .Content
                            .ContentSets
                            .OrderBy(x => x.DayOffset)
                            .FirstOrDefault(x => x
                                .DayOffset > currentContentSet
                                .DayOffset) is not
                        { } nextContentSet)
                    {
                        await DialogService
                            .DisplayNativeAlertAsync(
                                "No more content",
                                "There is no more content to jump to",
                                "OK");
                        return;
                    }

                    // The set's DayOffset is turned into a time-travel offset by subtracting the
                    // dashboard's StartOffset, e.g. 14 minus 2 gives 12.
                    var newOffset =
                        nextContentSet.DayOffset -
                        thisDashboard.Dashboard.Timing.StartOffset;

                    await SetTimeTravel(new()
                    {
                        InstanceId = instanceId,
                        TimeTravel = new()
                        {
                            OffsetDays = newOffset
                        }
                    }, ct);
                }));
            
            // Each option's text is its label; the fallback label is only used for a null entry.
            var result = await DialogService.Choose("Time travel",
                options,
                x => x?.text ?? "You're at the end of the program!");

            // A null choice means the menu was dismissed, so no action runs.
            if (result == null) return;

            // The chosen action runs here and uses the instanceId and ct captured above.
            await result.action();
        }
    }
}
