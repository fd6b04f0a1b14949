/*
 * Builds one store row for the store list in code rather than XAML: a two-column grid whose frame
 * and two labels bind to paths on the row's binding context, namely Selected, Item.Display and
 * Item.DistanceDisplay. The constructor sets the layout first, then adds the children in the order
 * GetChildren yields them.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.SelectStore.Views
{
    public class StoreLookupStoreOptionView : Grid
    {
        /// <summary>
        /// Each access reads the colour set from the shared Styles instance, so the border
        /// converter uses the colours current when the binding updates.
        /// </summary>
        public IAppColourSet Colours => BraraRen.Mobile.Core.Style.Styles.Instance.AppColours;
        public bool Selected { get; set; }
        public StoreLookupStoreOptionView()
        {
            Padding = 0;
            // The name column takes the remaining width and the distance column sizes to its text.
            ColumnDefinitions = GridRowsColumns.Columns.Define(GridLength.Star, GridLength.Auto);
            ColumnSpacing = 10;
            
            // Later children draw on top, so the frame must stay first in the yield order.
            foreach (var view in GetChildren())
            {
                Children.Add(view);
            }
        }

        private IEnumerable<View> GetChildren()
        {
            // The frame spans both columns and sits behind the labels; its border shows the accent
            // colour when Selected is true.
            yield return new Frame()
                .Bind(
                    Frame.BorderColorProperty, nameof(Selected), BindingMode.OneWay,
                    convert:
                    ((bool selected) => selected? Colours.Accent :Colours.CardColour))
                .ColumnSpan(2);
            yield return new Label
                {
                    FontSize = 16,
                    FontFamily = "Semibold"
                }
                .Padding(10)
                .Margin(10)
                .Bind("Item.Display")
                .Column(0);
            // Sits in the auto-width column, so long store names shrink the first column rather
            // than this one.
            yield return new Label
                {
                    FontSize = 16
                    , TextColor = Colours.GreyWeb
                }
                .Padding(10)
                .Margin(10)
                .Bind("Item.DistanceDisplay")
                .Column(1);
        }
    }
}
