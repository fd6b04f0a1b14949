/*
 * Holds three optional sponsor identifiers that are set once in the constructor; IsSponsored is
 * true only when all three are non-null and contain more than whitespace.
 */
#nullable enable

// ReSharper disable once CheckNamespace
namespace BraraRen.Mobile.Core.Helpers.Ads
{
    public class SponsorTags
    {
        public string? SponsorAdId { get; }
        public string? SponsorPageLocation { get; }
        public string? SponsorPageViewId { get; }

        public SponsorTags(string? sponsorAdId, string? sponsorPageLocation, string? sponsorPageViewId)
        {
            SponsorAdId = sponsorAdId;
            SponsorPageLocation = sponsorPageLocation;
            SponsorPageViewId = sponsorPageViewId;
        }

        public bool IsSponsored()
        {
            return !string.IsNullOrWhiteSpace(SponsorAdId) && !string.IsNullOrWhiteSpace(SponsorPageLocation) && !string.IsNullOrWhiteSpace(SponsorPageViewId);
        }
    }
}
