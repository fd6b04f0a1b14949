/*
 * Geographic point with a label, used as the centre for store searches.
 */
namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SelectStore.Models
{
    public class SearchFocus
    {
        public double Lat { get; set; }
        public double Lng { get; set; }
        public string Description { get; set; }
    }
}
