/*
 * A list cell that starts at a fixed minimum height and then takes the height of the view it wraps
 * each time that view reports a size change.
 */
using System.Linq;
using BraraRen.Mobile.Core.Screens.Order.Cart;
using BraraRen.Mobile.Core.Services.Order;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls.Header
{
    public class AutoSizeHeaderCell : ViewCell
    {
        public AutoSizeHeaderCell(int minHeight, View view)
        {
            Height = minHeight;
            view.SizeChanged += (sender, e) =>
            {
                // Cells bound to an empty cart grouping keep their current height instead of
                // following the wrapped view.
                if (BindingContext is Grouping<(CanonicalOrderItemKind kind, string productId), OrderItemViewModel> grouping &&
                    !grouping.Any())
                {
                    return;
                }
                
                Height = view.Height;
                // ForceUpdateSize makes the list remeasure a cell that is already shown.
                ForceUpdateSize();
            };

            var content = new StackLayout
            {
                Children = { view }
            };

            View = content;
        }
    }
}
