// Stand-in for Segment (Analytics.Xamarin): Analytics.Initialize, Analytics.Client.Track/Screen and the
// Options/Context models accept the calls and send nothing (analytics is not rebuilt here).
using System.Collections.Generic;
using Segment.Model;

namespace Segment.Model
{
    public class Context : Dictionary<string, object>
    {
    }

    public class Options
    {
        public string AnonymousId { get; private set; }
        public Context Context { get; private set; }

        public Options SetAnonymousId(string anonymousId)
        {
            AnonymousId = anonymousId;
            return this;
        }

        public Options SetContext(Context context)
        {
            Context = context;
            return this;
        }
    }
}

namespace Segment
{
    public class Client
    {
        /// <summary>
        /// Empty here, so the event is dropped; Segment's real client queues it and sends it to its
        /// API. Screen does the same.
        /// </summary>
        public void Track(string userId, string eventName, IDictionary<string, object> properties, Options options)
        {
        }

        public void Screen(string userId, string name, IDictionary<string, object> properties, Options options)
        {
        }
    }

    public static class Analytics
    {
        public static Client Client { get; private set; }

        public static void Initialize(string writeKey) => Client = new Client();
    }
}
