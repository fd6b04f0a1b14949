/*
 * Builds the shared layout of a tappable summary card as a three-row grid. Title, subtitle and
 * store line sit on the left, a status highlight is at the bottom right, and a disclosure icon is
 * at the top right. The constructor builds this once, keeps the views in public fields for
 * subclasses to fill, and wires the tap command unless TapEnabled is false.
 */
using System.Collections.Generic;
using DynamicData;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;

namespace BraraRen.Mobile.Core.Screens.Dashboard
{
    public abstract class DashboardSummaryCard : DashboardActionCardView
    {
        public DashboardSummaryCard()
        {
            // SetContent runs here, so a subclass override of TapEnabled is read before that
            // subclass's own constructor body runs and must not depend on anything it sets.
            this.SetContent();
        }


        #region Properties

        public virtual bool TapEnabled => true;

        #endregion


        #region Methods 



        void SetContent()
        {
            this.Content.Margin(12, 12);
            this.Content.Padding = new Thickness(0);
            this.Content.RowSpacing = 6;

            this.Content.RowDefinitions = Rows.Define(Auto, Auto, Auto);
            // Column 0 stretches for the text while column 1 takes only the width of the status
            // and disclosure views.
            this.Content.ColumnDefinitions = Columns.Define(Star, Auto);

            // Assign stores each child in its field. The disclosure button spans rows 0 and 1,
            // ignores input so taps reach the card, and is shifted toward the top-right corner.
            this.Content.Children.AddRange(
                new Label { Text = "title", FontFamily = "Semibold", FontSize = 14 }.Row(0).Column(0).Assign(out TitleLabel),
                new Label { Text = "subtitle", FontSize = 13, TextColor = Styles.Instance.AppColours.GreyWeb }.Margins(0, 0, 0, 8).Row(1).Column(0).Assign(out SubtitleLabel),
                new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new Label { Text = "store", FontFamily = "fa6-solid", FontSize = 12}.CenterVertical(),
                        new Label { Text = "store name", FontSize = 14}.CenterVertical().Assign(out StoreNameLabel),

                    },
                    TranslationY = 1
                }.CenterVertical().Column(0).Row(2),

                new HighlightView { Text = "status", Colour = Styles.Instance.AppColours.Accent, FontSize = 14 }.Right().Bottom().Assign(out StatusView).Row(2).Column(1),
                new Button { InputTransparent = true, Text = "receipt", FontFamily = "fa6-regular", FontSize = 14, BackgroundColor = Color.Transparent, TextColor = Styles.Instance.AppColours.GreyWeb, TranslationX = 12, TranslationY = -6 }.Right().Top().Padding(0).Size(40, 30).Assign(out DisclosureButton).Row(0, 2).Column(1)

            );

            // Checked once at construction, so a later change to TapEnabled does not add or remove
            // the touch effect.
            if (this.TapEnabled)
            {
                this.WithNativeTouchEffect(this.TappedCommand);
            }
        }



        #endregion


        #region UI

        /// <summary>
        /// These are set during construction, before any subclass constructor body runs.
        /// </summary>
        public Label TitleLabel;
        public Label SubtitleLabel;
        public Label StoreNameLabel;
        public Button DisclosureButton;
        public HighlightView StatusView;

        #endregion
    }
}
