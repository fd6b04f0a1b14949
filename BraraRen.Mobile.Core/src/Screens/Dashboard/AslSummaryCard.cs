/*
 * Builds a dashboard card telling the user that a My Script List activation code is ready. The
 * card's content grid holds a small heading row, a title, a fixed explanation, icon-and-text rows
 * for patient and store, and a Complete Setup button. SetData fills the title, patient and store
 * labels from an AslSummaryElement. When the card is tappable, a tap runs the inherited
 * TappedCommand, which passes the bound element to the dashboard view model above the card if one
 * is found.
 */
using System;
using CustomerApi.Shared.Dashboard;
using DynamicData;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using AppStyles = BraraRen.Mobile.Core.Style.Styles;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public class AslSummaryCard : DashboardActionCardView
    {
        public Label TitleLabel;
        public Label PatientNameLabel;
        public Label StoreNameLabel;

        /// <summary>
        /// SetContent reads this to decide whether to attach the touch effect, so each constructor
        /// sets it before calling SetContent.
        /// </summary>
        public virtual bool TapEnabled { get; }

        public AslSummaryCard(bool tapEnabled)
        {
            TapEnabled = tapEnabled;
            SetContent();
        }

        public AslSummaryCard()
        {
            TapEnabled = true;
            SetContent();
        }

        public override void SetData(DashboardElement summary)
        {
            // BindingContext is replaced for any element, so the inherited
            // CurrentElementIdentifier and Tapped see the new element; if it is not an
            // AslSummaryElement, the labels keep their previous text.
            BindingContext = summary;

            if (BindingContext is AslSummaryElement aslSummary)
            {
                TitleLabel.Text = aslSummary.ElementTitle; 
                PatientNameLabel.Text = aslSummary.PatientName;
                // Removes every occurrence of the fixed prefix text from the store name; StoreName
                // must not be null because Replace is called on it directly.
                StoreNameLabel.Text = aslSummary.StoreName.Replace("MelveNor Zalretor ", "");
            }
        }
        
        private void SetContent()
        {
            // Saves the grid's column spacing before zeroing it, then uses it as explicit right
            // margins and as extra width for the icon column; for example, a spacing of 6 gives a
            // 22-wide icon column and 6-unit right margins.
            var padding = Content.ColumnSpacing;
            Content.ColumnSpacing = 0;

            Content.Margin(12, 12);
            Content.Padding = 0;
            Content.RowSpacing = 0;

            // Rows 0 to 4 hold the heading, title, explanation, patient line and store line.
            Content.RowDefinitions = Rows.Define(Auto, Auto, Auto, Auto, Auto, Auto);
            Content.ColumnDefinitions = Columns.Define(16 + padding, Star, Auto);

            // Each Assign(out TitleLabel) below overwrites the field, so after construction
            // TitleLabel refers to the row 1 title, which SetData then fills with ElementTitle.
            // For the patient and store labels, the later Margins call replaces the earlier one
            // and leaves only a 4-unit bottom margin. The Complete Setup button covers rows 3 and
            // 4 and is aligned to the bottom right, beside the patient and store text.
            Content.Children.AddRange(new View[] {
                new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label
                                {
                                    Text = "\uF890",
                                    FontFamily = "fa6-regular",
                                    FontSize = 12,
                                    TextColor = NewColours.DarkSkyBlue
                                }
                                .Assign(out TitleLabel),
                            new Label
                                {
                                    Text = "New action available",
                                    FontFamily = "Semibold",
                                    FontSize = 12,
                                    TranslationY = -1,
                                    TextColor = NewColours.DarkSkyBlue
                                }
                                .Assign(out TitleLabel)
                        }
                    }
                    .Margins(0,0,padding, 2)
                    .Column(0)
                    .Row(0)
                    .ColumnSpan(3),
                new Label
                    {
                        Text = "My Script List code ready",
                        FontFamily = "Semibold",
                        FontSize = 16,
                    }
                    .Assign(out TitleLabel)
                    .Margins(0, 0, padding, 6)
                    .Column(0)
                    .Row(1)
                    .ColumnSpan(3),
                new Label
                    {
                        Text = @"Your pharmacy has provided you with the My Script List activation code to complete your setup.",
                        FontFamily = "Regular",
                        FontSize = 12,
                        TextColor = AppStyles.Instance.AppColours.GreyWeb
                    }
                    .Margins(0, 0, padding, 12)
                    .Column(0)
                    .Row(2)
                    .ColumnSpan(3),
                SolidIconLabel("user", AppStyles.Instance.AppColours.Primary)
                    .Margins(0, 0, padding, 0)
                    .Column(0)
                    .Row(3),
                TextLabel("patient name", AppStyles.Instance.AppColours.Primary)
                    .Margins(0, 0, padding, 0)
                    .Column(1)
                    .Row(3)
                    .Assign(out PatientNameLabel)
                    .Margins(0, 0, 0, 4),
                SolidIconLabel("store", AppStyles.Instance.AppColours.Primary)
                    .Margins(0, 0, padding, 0)
                    .Column(0)
                    .Row(4),
                TextLabel("store", AppStyles.Instance.AppColours.Primary)
                    .Margins(0, 0, padding, 0)
                    .Column(1)
                    .Row(4)
                    .Assign(out StoreNameLabel)
                    .Margins(0, 0, 0, 4),
                new HighlightView
                    {
                        Text = "Complete Setup",
                        Colour = AppStyles.Instance.AppColours.Accent,
                        BorderColor = AppStyles.Instance.AppColours.Accent,
                        FontSize = 14,
                        BackgroundColor = AppStyles.Instance.AppColours.Accent,
                        Label =
                        {
                            TextColor = Color.White
                        }
                    }
                    .Right()
                    .Bottom()
                    .Row(3)
                    .Column(1, 2)
                    .RowSpan(2)
            });

            if (TapEnabled)
            {
                // TappedCommand is already set here because the base constructor creates it before
                // this constructor's body runs.
                this.WithNativeTouchEffect(TappedCommand);
            }
        }

        /// <summary>
        /// Uses the regular icon font with no vertical nudge; a null colour falls back to GreyWeb.
        /// </summary>
        private static Label IconLabel(string icon, Color? maybeOverrideColour = null)
        {
            return new Label { Text = icon, FontFamily = "fa6-regular", TextColor = maybeOverrideColour ?? AppStyles.Instance.AppColours.GreyWeb, FontSize = 12 }
                              .CenterVertical()
                              .TextCenterHorizontal();

        }
        
        /// <summary>
        /// Uses the solid icon font, shifted up 2 units so it lines up with the text beside it; a
        /// null colour falls back to GreyWeb.
        /// </summary>
        private static Label SolidIconLabel(string icon, Color? maybeOverrideColour = null)
        {
            return new Label { Text = icon, FontFamily = "fa6-solid", TextColor = maybeOverrideColour ?? AppStyles.Instance.AppColours.GreyWeb, FontSize = 12, TranslationY = -2 }
                              .CenterVertical()
                              .TextCenterHorizontal();

        }

        /// <summary>
        /// Left-aligned 13-point text for the patient and store values; a null colour falls back to
        /// GreyWeb.
        /// </summary>
        private static Label TextLabel(string text, Color? maybeOverrideColour = null)
        {
            return new Label { Text = text, TextColor = maybeOverrideColour ?? AppStyles.Instance.AppColours.GreyWeb, FontSize = 13 }
                .CenterVertical()
                .Left() 
                .TextLeft();
        }
    }
}
