/*
 * Builds a card reminding the user that the original physical paper script must be handed over.
 * The text depends on isMySL. The default path prefers a value from DynamicValueService and falls
 * back to fixed wording, while the MySL path always uses fixed wording. The text is written in a
 * markdown-like form and converted to formatted spans, shown beneath a lightbulb icon and a
 * "Reminder" heading.
 */
using FormsLib.Converters;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.DynamicValue;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.PhotoScript.Views
{
    public class BringPhysicalScriptReminderView : Frame
    {
        public BringPhysicalScriptReminderView(bool isMySL = false)
        {
            // The dynamic value is used only when the service instance exists and returns non-null
            // for "PhotoScriptInstructions"; otherwise the built-in text is shown. The asterisks
            // mark emphasis for the markdown conversion applied below.
            var reminderText = !isMySL
                                   ? DynamicValueService.Instance?.GetInMemoryValue("PhotoScriptInstructions")
                                         ?? "Upon collection or delivery of your medication, you must provide the *ORIGINAL physical copy*.\r\n\r\nYour Pharmacist cannot provide your medication without it."
                                   : "You are ordering one or more paper scripts from the MySL.\r\n\r\nYou will need to provide the *Original physical copy* to your pharmacist before they can dispense this.";

            Padding = new Thickness(15, 10);
            BackgroundColor = Styles.Instance.AppColours.SELREFENSunLight;
            HasShadow = false;

            // Column 0 is sized to the icon and column 1 takes the remaining width, so the heading
            // and body text line up. Row 1, column 0 stays empty beneath the icon.
            var grid = new Grid
                       {
                           RowSpacing = 4,
                           ColumnSpacing = 12,
                           ColumnDefinitions = Columns.Define(Xamarin.Forms.GridLength.Auto, Xamarin.Forms.GridLength.Star),
                           RowDefinitions = Rows.Define(Xamarin.Forms.GridLength.Auto, Xamarin.Forms.GridLength.Auto),
                           Children =
                           {
                               new Label
                               {
                                   // This is an icon name drawn by the solid Font Awesome font,
                                   // not visible words.
                                   Text = "lightbulb-on",
                                   TextColor = Styles.Instance.AppColours.SELREFENSun,
                                   FontSize = 15,
                                   FontFamily = FontHelpers.Family.Solid.FontAwesomeName
                               }.Row(0).Column(0).Center().TextCenter(),
                               new Label {Text = "Reminder", FontSize = 15, FontFamily = "Bold"}.Row(0).Column(1).Left().TextCenterVertical(),

                               new Label
                               {
                                   FormattedText = reminderText.ToFormattedStringFromMarkdownString(15),
                                   FontSize = 1, // Creates newlines, but doesn't display text - **MAGIC**
                                   LineHeight = 0.85 // clips the bottom of the text if it is 1 - e.g. "Test" might become "Tes"
                               }.Row(1).Column(1)
                           }
                       };
            // The grid is the frame's only content, so the padding and background set above
            // surround the whole reminder.
            Content = grid;
        }
    }
}
