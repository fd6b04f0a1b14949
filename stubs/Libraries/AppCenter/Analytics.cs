// Stand-in for Microsoft.AppCenter.Analytics: TrackEvent accepts the call and sends nothing (analytics
// is not rebuilt here).
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}
