/*
 * Connects the Branch SDK's session callbacks to the app's deep-link handling and keeps a trail of
 * what Branch reported. When a session starts, InitSessionComplete reads Branch's first and last
 * referring parameters and records each as a BranchEvent. If the last parameters carry a
 * recognisable code or referring link, it rewrites it onto the replacement prefix and hands the
 * URL to the deep-link handler. Every recorded event is logged and pushed to the Events stream. In
 * development builds each event is also written to the cache under a time-based key, where
 * GetPersistedUpdates reads it and ClearPersistedUpdates removes it.
 */
using BranchXamarinSDK;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Core.DeepLink;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Xamarin.Forms;
using Dictionary = System.Collections.Generic.Dictionary<string, object>;

namespace BraraRen.Mobile.Core.Services.Branch
{
    /// <summary>
    /// One recorded Branch callback or parameter dump; ProcessGuid ties it to the service instance
    /// that recorded it, and At holds the local time of recording.
    /// </summary>
    public record BranchEvent
    {
        public BranchEvent()
        {
        }

        public BranchEvent(string processGuid, DateTimeOffset at, string eventIdentifier, string data)
        {
            ProcessGuid = processGuid;
            At = at;
            EventIdentifier = eventIdentifier;
            Data = data;
        }

        public string ProcessGuid { get; set; }
        public DateTimeOffset At { get; set; }
        public string EventIdentifier { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// This branch service is simply to ensure that the linking is correctly initialised and that
    /// we handle branch <see cref="Branch.referring_links">referring_links</see>.  See https://help.branch.io/developers-hub/docs/xamarin-basic-integration#initializing-your-app-with-branch
    /// for details how this is not quite right.
    /// If we need to do more with branch I think this should be renamed and the linking registration
    /// should be broken out.
    /// </summary>
    public class BranchService : ServiceBase<BranchService>,
                                                    IBranchService,
                                                    IBranchBUOSessionInterface
    {
        /// <summary>
        /// Every persisted event key starts with this prefix, and GetPersistedUpdates and
        /// ClearPersistedUpdates select entries by it.
        /// </summary>
        private const string BranchPrefix = "branch.event";

        private readonly Lazy<IDeepLinkHandler> _deepLinkHandler;
        private readonly Lazy<global::BranchXamarinSDK.Branch> _branch;
        private readonly Lazy<ICache> _cache;

        public IDeepLinkHandler DeepLinkHandler => _deepLinkHandler.Value;

        public global::BranchXamarinSDK.Branch Branch => _branch.Value;

        private const string EmbeddedGoCodeKey = "code";
        private const string ReferringLinkParameterKey  = "~referring_link";
        private const string ExpectedReferralLinkPrefix = "https://go.links.example/to?code=";
        private const string ReplacementReferralLinkPrefix  = "https://short.example/go/";
        

        /// <summary>
        /// Made once per service instance, so events recorded by the same instance share one value
        /// and can be told apart from persisted events written by other instances.
        /// </summary>
        public string ProcessGuid { get; } = Guid.NewGuid().ToString();


        public BranchService(Lazy<ILogger> loggerFactory,
            Lazy<ICache> cache,
            Lazy<IDeepLinkHandler> deepLinkHandler,
            Lazy<global::BranchXamarinSDK.Branch> branch) : base(loggerFactory)
        {
            _cache = cache;
            _deepLinkHandler = deepLinkHandler;
            _branch = branch;
        }

        public void InitSessionComplete(BranchUniversalObject buo, BranchLinkProperties blp)
        {
            // The raw SDK objects are recorded only in development builds; the referral check
            // below runs in every build.
            if (App.IsDevelopmentBuild)
            {
                LogBranchEvent("init-buo", buo.ToJsonString());
                LogBranchEvent("init-blp", blp.ToJsonString());
            }

            ExtractAndHandleReferringUrlIfPresent();

        }

        public void ExtractAndHandleReferringUrlIfPresent()
        {
            var maybeFirstParams = Branch.GetFirstReferringParams();

            // Both parameter sets are recorded, but only the last one is used to pick a deep link.
            LogBranchEvent("first-referring-parameters", ToJson(maybeFirstParams));

            var maybeLastParams = Branch.GetLastReferringParams();

            LogBranchEvent("last-referring-parameters", ToJson(maybeLastParams));

            if (TryGetGoCodeFromReferringParameters(maybeLastParams, out var goCodeUrl))
            {
                LogBranchEvent("forward-deeplink", goCodeUrl);
                // The handler's task is not awaited, so this method returns before the link is
                // processed; the link's source is tagged "branch".
                DeepLinkHandler.HandleUrl("branch", new Uri(goCodeUrl)).FireAndForgetSafeAsync();
            }
        }

        /// <summary>
        /// Checks the embedded code first and the referring link second, so the code wins when both
        /// are present. Example: a code "A-17" has length 4 and '-' at index 1, so goCodeUrl
        /// becomes the replacement prefix followed by "A-17"; "AB-1" fails because index 1 holds
        /// 'B'.
        /// </summary>
        private bool TryGetGoCodeFromReferringParameters(Dictionary maybePs, out string goCodeUrl)
        {
            // Assigned before any return because out parameters must be set; callers see an empty
            // string whenever the method returns false.
            goCodeUrl = "";

            if (maybePs == null) return false;

            if (maybePs.TryGetValue(EmbeddedGoCodeKey, out var maybeGoCode))
            {
                var maybeGoCodeString = maybeGoCode?.ToString();

                if (maybeGoCodeString is { Length: > 2 } && maybeGoCodeString[1] == '-')
                {
                    goCodeUrl = ReplacementReferralLinkPrefix + maybeGoCodeString;
                    return true;
                }
            }

            if (maybePs.TryGetValue(ReferringLinkParameterKey, out var maybeReferringUrl))
            {
                var maybeReferringUrlString = maybeReferringUrl?.ToString();
                if (maybeReferringUrlString != null && maybeReferringUrlString.StartsWith(ExpectedReferralLinkPrefix))
                {
                    // Replace swaps every occurrence of the expected prefix, not only the leading
                    // one; the rest of the link, including the code, is kept as it was.
                    goCodeUrl = maybeReferringUrlString.Replace(ExpectedReferralLinkPrefix, ReplacementReferralLinkPrefix);
                    return true;
                }
            }

            return false;
        }

        public void SessionRequestError(BranchError error)
        {
            LogBranchEvent("SessionRequestError", error.ErrorMessage);
        }

        public ICache Cache => _cache.Value;

        private readonly Subject<BranchEvent> _events = new();
        
        public IObservable<BranchEvent> Events => _events.AsObservable();
        
        public Task<List<BranchEvent>> GetPersistedUpdates() => Cache.GetAllObjectsPrefixedWith<BranchEvent>(BranchPrefix);
        public Task ClearPersistedUpdates() => Cache.InvalidateAllObjectsPrefixedWith(BranchPrefix);

        /// <summary>
        /// Runs in a fixed order: log, then persist in development builds, then publish, so
        /// subscribers receive an event only after it has been logged.
        /// </summary>
        void LogBranchEvent(string  key, string data)
        {
            var evt = new BranchEvent(
                processGuid: ProcessGuid,
                at: DateTimeOffset.Now,
                eventIdentifier: key,
                data: data
            );

            Logger.Information("{Key}: {Data}", key, data);

            if (App.IsDevelopmentBuild) 
                Cache.Insert(NewCacheKey(), evt);

            _events.OnNext(evt);
        }

        string ToJson(Dictionary? ps)
        {
            if (ps == null)
                return "null";

            // Values are turned into strings first, with null values written as "null", so only
            // strings are passed to ToJson whatever types Branch returned.
            return ps.ToDictionary(x => x.Key, x => x.Value?.ToString()??"null").ToJson();
        }

        static string NewCacheKey()
        {
            // Example: an event recorded at Unix time 1000 ms gets the key "branch.event.1000".
            return $"{BranchPrefix}.{DateTimeOffset.Now.ToUnixTimeMilliseconds()}";
        }
    }
}
