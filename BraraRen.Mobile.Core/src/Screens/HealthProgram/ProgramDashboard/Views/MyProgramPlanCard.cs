/*
 * Shows a card titled "My action plan" with an orange "New content available" note in the same
 * header row and a framed area below. SetNextAction hides the card when there is no current
 * content set. Otherwise it puts a new InProgressContentView into the frame, replacing any
 * previous one, and shows the note only when AvailableContentExceedsProgress is true.
 */
using DynamicData;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.Mobile.Core.Controls.Card;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard.Views;

public class MyProgramPlanCard : GridCardView
{
    private Frame NextActionView;
    private Label NewContentAvailableView;

    public MyProgramPlanCard() : base(12)
    {
        this.Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        this.Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        // There is a single star column, so the title and the note share row 0 and are kept apart
        // only by left and right alignment.
        this.Content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        this.Content.Children.AddRange(
            new Label { Text = "My action plan" }
                .Font("Bold", size: 14)
                .Left()
                .Row(0),

            new Label { Text = "New content available", TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.SELREFENOrange }
                .Font("Semibold", size: 12)
                .Right()
                .Row(0)
                .Assign(out NewContentAvailableView),

            new Frame
            {
                BorderColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyWeb.MultiplyAlpha(0.2f),
            }
                .Margins(top: 4)
                .Row(1)
                .Assign(out NextActionView)
        );
    }

    public void SetNextAction(ProgramMetadata programMetadata, ProgramDashboardCurrentContentSummary currentContent)
    {
        if (currentContent == null || currentContent.CurrentContentSet == null)
        {
            IsVisible = false;
            return;
        }

        IsVisible = true;
        NextActionView.Content = new InProgressContentView(programMetadata, currentContent, currentContent.CurrentContentSet);
        // A null flag counts as false and hides the note.
        NewContentAvailableView.IsVisible = currentContent?.AvailableContentExceedsProgress == true;
    }
}
