/*
 * Card cell for one script-list summary item, with the patient name on the left and a
 * call-to-action button on the right. The name is bound through the binding context. The button is
 * reconfigured in code each time that context changes, based on the item's status string.
 */
using System;
using CustomerApi.Shared.DTO.ActiveScriptList;
using DynamicData;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

public class AslSummaryItemCell : GridCardView
{
    public Label? PatientNameLabel;
    public StatusPill? StatusView;
    public AslHomeCellButton? CtaView;
    public Label? LinkedDateLabel;
    public IStyles Styles { get; set; }


    public AslSummaryItemCell(IStyles styles) : base(16)
    {
        Styles = styles;
        Content.ColumnDefinitions = Columns.Define(GridLength.Star, GridLength.Auto);
        Content.RowDefinitions = Rows.Define(GridLength.Star);
        
        // Binding to "." passes the whole context to the converter, so a null item shows an empty
        // name instead of failing.
        Content.Children.AddRange(new View[]
        {
            new Label { FontSize = 16, FontFamily = "Bold" }
                .Bind(".", convert: (CustomerAslSummaryItemDTO? x) => x?.PatientName ?? "")
                .Column(0)
                .Left()
                .CenterExpandVertical()
                .Assign(out PatientNameLabel),

            new AslHomeCellButton()
                .Column(1)
                .Left()
                .Center()
                .Assign(out CtaView)
        });
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // A context that is not a summary item leaves the button as it was last configured.
        if (BindingContext is CustomerAslSummaryItemDTO item)
        {
            // Any exception while configuring is shown as a toast with its full text and is not
            // passed on out of the binding change.
            try
            {
                Configure(item);
            }
            catch (Exception ex)
            {
                ex.ToString().TryShowToast();
            }
        }
    }

    private void Configure(CustomerAslSummaryItemDTO item)
    {
        switch (item.Status)
        {
            case "activated":
                // Every known status resets Opacity to 1 because the same cell may have been
                // hidden by an earlier item with an unknown status.
                CtaView!.Opacity = 1;
                CtaView.Configure("Manage", Styles.AppColours.Accent, Styles.AppColours.CardColour);
                break;

            case "none":
                CtaView!.Opacity = 1;
                CtaView.Configure("Link to MySL", Color.White, Styles.AppColours.Accent);
                break;

            case "code_requested":
                CtaView!.Opacity = 1;
                CtaView.Configure("Cancel Request", Styles.AppColours.Accent, Color.White);
                break;

            case "code_provided":
                CtaView!.Opacity = 1;
                CtaView.Configure("Complete Setup", Color.White, Styles.AppColours.Accent);
                break;

            default:
                // An unknown status only makes the button transparent, so it still takes its
                // column's space in the layout.
                CtaView!.Opacity = 0;
                break;
        }
    }
}
