// Stand-in for BranchXamarinSDK (shared core): Branch.GetInstance() keeps the session's referring
// parameters; a link the phone opens (OpenLink) becomes the session's parameters and is handed to the
// app's IBranchBUOSessionInterface as InitSessionComplete. InitSession is what BranchAndroid.Init
// (the Android half) calls with the app's listener.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace BranchXamarinSDK
{
    public class BranchError
    {
        public BranchError(string errorMessage) => ErrorMessage = errorMessage;
        public string ErrorMessage { get; }
    }

    /// <summary>The content the link carries: its address and its custom data.</summary>
    public class BranchUniversalObject
    {
        public string canonicalUrl { get; set; }
        public Dictionary<string, string> metadata { get; set; } = new();

        public string ToJsonString() => JsonSerializer.Serialize(this, Branch.Json);
    }

    /// <summary>The link's own properties: the "~" and "+" entries of its parameters.</summary>
    public class BranchLinkProperties
    {
        public Dictionary<string, string> controlParams { get; set; } = new();

        public string ToJsonString() => JsonSerializer.Serialize(this, Branch.Json);
    }

    public interface IBranchBUOSessionInterface
    {
        void InitSessionComplete(BranchUniversalObject buo, BranchLinkProperties blp);
        void SessionRequestError(BranchError error);
    }

    public class Branch
    {
        private static readonly Branch Instance = new();
        private readonly object _gate = new();
        private IBranchBUOSessionInterface _listener;
        private Dictionary<string, object> _firstParams;
        private Dictionary<string, object> _lastParams;
        private string _pendingLink;

        internal static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static bool EnableLogging { get; set; }

        public static Branch GetInstance() => Instance;

        /// <summary>Parameters of the first session of this run.</summary>
        public Dictionary<string, object> GetFirstReferringParams()
        {
            lock (_gate) return _firstParams == null ? null : new Dictionary<string, object>(_firstParams);
        }

        /// <summary>Parameters of the latest session.</summary>
        public Dictionary<string, object> GetLastReferringParams()
        {
            lock (_gate) return _lastParams == null ? null : new Dictionary<string, object>(_lastParams);
        }

        /// <summary>Starts the session for the app's listener: with the link the phone opened, if any.</summary>
        public void InitSession(IBranchBUOSessionInterface listener)
        {
            string link;
            lock (_gate)
            {
                _listener = listener;
                link = _pendingLink;
                _pendingLink = null;
            }
            StartSession(listener, link);
        }

        /// <summary>The phone opens a link: a new session with its parameters (kept until a session starts).</summary>
        public void OpenLink(string url)
        {
            IBranchBUOSessionInterface listener;
            lock (_gate)
            {
                listener = _listener;
                if (listener == null) _pendingLink = url;
            }
            if (listener != null) StartSession(listener, url);
        }

        private void StartSession(IBranchBUOSessionInterface listener, string link)
        {
            var ps = new Dictionary<string, object> { ["+clicked_branch_link"] = link != null };
            if (link != null)
            {
                if (!Uri.TryCreate(link, UriKind.Absolute, out var uri))
                {
                    Log($"session error: {link} is not a link");
                    listener.SessionRequestError(new BranchError($"Invalid link: {link}"));
                    return;
                }
                ps["~referring_link"] = link;
                foreach (var pair in uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var cut = pair.IndexOf('=');
                    var key = Uri.UnescapeDataString(cut < 0 ? pair : pair[..cut]);
                    ps[key] = cut < 0 ? "" : Uri.UnescapeDataString(pair[(cut + 1)..]);
                }
            }

            lock (_gate)
            {
                ps["+is_first_session"] = _firstParams == null;
                _firstParams ??= ps;
                _lastParams = ps;
            }
            Log($"session started: {JsonSerializer.Serialize(ps, Json)}");

            bool IsControl(string key) => key.StartsWith("~") || key.StartsWith("+");
            var buo = new BranchUniversalObject
            {
                canonicalUrl = link,
                metadata = ps.Where(p => !IsControl(p.Key)).ToDictionary(p => p.Key, p => p.Value?.ToString()),
            };
            var blp = new BranchLinkProperties
            {
                controlParams = ps.Where(p => IsControl(p.Key)).ToDictionary(p => p.Key, p => p.Value?.ToString()),
            };
            listener.InitSessionComplete(buo, blp);
        }

        private static void Log(string message)
        {
            if (EnableLogging) Console.WriteLine($"[Branch] {message}");
        }
    }
}
