/*
 * Builds a card showing a program's current content in a grid of two columns and four rows, filled
 * once in the constructor from the three objects passed in. The thumbnail and text sit side by
 * side in the Content row, the progress bar spans both columns below them, and a full-width button
 * at the bottom takes its label and style from the content's status. Each control is also kept in
 * a public field through Assign, so callers can reach it after construction.
 */
using DynamicData;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.HealthProgram.Home.Views;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.DTO.HealthProgram.HealthProgram;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard.Views
{
    /// <summary>
    /// Card for the current program content: thumbnail, title and description, progress bar, and a
    /// status-dependent button.
    /// </summary>
    public class InProgressContentView : GridCardView
    {
        /// <summary>
        /// Set to the shared Styles.Instance in the constructor; the subtitle colour and the
        /// progress view both read it.
        /// </summary>
        public IStyles Styles { get; set; }

        /// <summary>
        /// Assign fills these fields during construction, so they point at the same controls that
        /// sit in the grid.
        /// </summary>
        public Image Thumbnail;
        public Label HeadlineLabel;
        public Label TitleLabel;
        public Label SubtitleLabel;
        public Button CtaButton;

        #region Layout

        /// <summary>
        /// Rows.Define places each row by its enum order, so Above is 0 and Below is 3; reordering
        /// members moves the rows.
        /// </summary>
        public enum GridRow
        {
            Above,
            Content,
            Progress,
            Below,
        }

        /// <summary>
        /// Thumbnail is column 0 and Content is column 1; the button's Column(0, 2) spans both.
        /// </summary>
        public enum GridColumn
        {
            Thumbnail,
            Content,
        }

        /// <summary>
        /// programMetadata and currentContentSummary may be null and are handled; content is read
        /// directly for Title and Description, so it must not be null.
        /// </summary>
        public InProgressContentView(
            ProgramMetadata programMetadata, 
            ProgramDashboardCurrentContentSummary currentContentSummary,
            ProgramContentSetWithCustomerStatus content) : base(16)
        {
            // Must be set before the children are built, because the subtitle colour and the
            // progress view read it.
            this.Styles = BraraRen.Mobile.Core.Style.Styles.Instance;

            // Auto width keeps the thumbnail column at its 55 size and gives the rest to the text.
            Content.ColumnDefinitions = Columns.Define(
                (GridColumn.Thumbnail, GridLength.Auto),
                (GridColumn.Content, GridLength.Star));

            Content.RowDefinitions = Rows.Define(
                (GridRow.Above, GridLength.Auto),
                (GridRow.Content, GridLength.Auto),
                (GridRow.Progress, GridLength.Auto),
                (GridRow.Below, GridLength.Auto));

            // With no row spacing, vertical gaps come from the children's margins: the 8 below the
            // content row plus the 8 above the progress bar make 16.
            Content.RowSpacing = 0;
            Content.ColumnSpacing = 16;

            // The bar reads PercentComplete, or 0 if the summary is null. "in-progress" and
            // "pending" both show Continue in Primary style, while "completed" and
            // "not-yet-available" use Secondary. A null or unknown status falls to View in
            // Secondary. The button is InputTransparent, so touches pass through it, and it is 40
            // high on Android and 32 elsewhere.
            Content.Children.AddRange(new View[]
            {
                new Image
                {
                    // AspectFit keeps the whole image inside the 55 square without cropping; null
                    // metadata leaves Source null.
                    Aspect = Aspect.AspectFit,
                    Source = programMetadata?.ThumbnailUri,
                }
                    .Size(55)
                    .Top()
                    .Margins(0, 0, 0, 8)
                    .Row(GridRow.Content)
                    .Column(GridColumn.Thumbnail)
                    .Assign(out this.Thumbnail),

                new StackLayout()
                {
                    Spacing = 2,
                    Children =
                    {
                        new Label
                            {
                                Text = content.Title,
                            }
                            
                            .Font("Bold", size: 16)
                            .Assign(out this.TitleLabel),

                        new Label
                            {
                                Text = content.Description,
                                TextColor = this.Styles.AppColours.GreyBlue
                            }
                            
                            .Font("Regular", size: 13)
                            .Assign(out this.SubtitleLabel),
                    }
                }
                    .FillHorizontal()
                    .Margins(0, 0, 0, 8)
                    .Row(GridRow.Content)
                    .Column(GridColumn.Content),

                new HealthSummaryProgressView(Styles, false)
                    {
                        BindingContext = new HealthProgramProgressSummary() { Progress = currentContentSummary?.PercentComplete ?? 0 }
                    }
                    .Top()
                    .Margins(0, 8, 0, 0)
                    .Row(GridRow.Progress)
                    .Column(GridColumn.Thumbnail, GridColumn.Content),
                
                new Button { InputTransparent = true, Text = content?.Status switch
                {
                    "completed" => "Completed",
                    "in-progress" => "Continue",
                    "pending" => "Continue",
                    "not-yet-available" => "Up next",
                    _ => "View",
                } }
                    .SetStyle(content?.Status switch
                    {
                        "completed" => SelrefenButtonStyle.Secondary,
                        "in-progress" => SelrefenButtonStyle.Primary,
                        "pending" => SelrefenButtonStyle.Primary,
                        "not-yet-available" => SelrefenButtonStyle.Secondary,
                        _ => SelrefenButtonStyle.Secondary
                    })
                    .Font("Semibold", 14)
                    .Height(Device.RuntimePlatform == "Android" ? 40 : 32)
                    .FillHorizontal()
                    .Margins(0, 16, 0, 0)
                    .Row(GridRow.Below)
                    .Column(0, 2)
                    .Assign(out this.CtaButton)
            });
        }

        #endregion
    }
}
