/*
 * A corner decoration. Its top row is as tall as the last known safe-area top inset and is covered
 * by a half-transparent white strip. Below it, an 85-unit-high image is pinned to the top right,
 * 20 units in from the right edge.
 */
using BraraRen.Mobile.Core.Resources.Images;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls.Header
{
    public class SelrefenImageCornerGrid : Grid
    {
        /// <summary>
        /// When no image is given, the default top-right corner image is used.
        /// </summary>
        public SelrefenImageCornerGrid(ImageSource image = null)
        {
            Padding = new Thickness(0, 0, 20, 0);
            // The inset is read once here, so a later change to it does not resize a grid that
            // already exists.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = BasePage.LastKnownSafeAreaTopInset},
                new RowDefinition {Height = GridLength.Auto},
            };

            Children.Add(new FFImageLoading.Forms.CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    Source = image ?? Images.CornerTopRight
                }
                .Top()
                .Right()
                .Height(85)
                .Row(1));
            Children.Add(new BoxView
                {
                    BackgroundColor = Color.White.MultiplyAlpha(0.5)
                }
                .Row(0)
                .FillExpandHorizontal());
        }
    }
}
