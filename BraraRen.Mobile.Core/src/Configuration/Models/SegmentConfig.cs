/*
 * Carries a single API key as a settable string property.
 */
namespace BraraRen.Mobile.Core.Configuration.Models
{
    public class SegmentConfig
    {
        public string ApiKey { get; set; }
    }
}
