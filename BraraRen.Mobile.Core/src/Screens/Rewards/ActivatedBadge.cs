/*
 * Builds a small pill-shaped status badge: a rounded, shadowless frame lightly tinted with the
 * rewards green, holding an icon glyph and the word "Activated" side by side in full-strength
 * green. The badge centres itself vertically in whatever layout hosts it.
 */
using Humanizer;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public class ActivatedBadge : ContentView
    {
        public ActivatedBadge()
        {
            VerticalOptions = LayoutOptions.Center;

            var badgeFrame = new Frame
            {
                HasShadow = false,
                CornerRadius = 12,
                HeightRequest = 24,
                BackgroundColor = Styles.Instance.AppColours.SELREFENRewardsGreen.MultiplyAlpha(0.1),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Label
                        {
                            Text="\uf058",
                            TextColor= Styles.Instance.AppColours.SELREFENRewardsGreen,
                            FontSize = 16,
                            FontFamily="fa6-regular",
                        }.Center(),
                        new Label
                        {
                            Text="Activated",
                            TextColor= Styles.Instance.AppColours.SELREFENRewardsGreen,
                            FontSize = 16,
                            FontFamily= "Semibold"
                        }.Center()
                    }
                }
            };

            // The Padding extension sets 4 horizontal and 2 vertical padding on the frame and
            // returns it, so it can be assigned directly.
            Content = badgeFrame.Padding(4, 2);
        }
    }
}
