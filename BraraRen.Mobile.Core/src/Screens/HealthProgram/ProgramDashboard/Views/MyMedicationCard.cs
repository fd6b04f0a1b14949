/*
 * Builds a medication card on a grid of four auto-height rows holding a heading, the drug name, an
 * explanatory note and a button, all placed in column 0. SetTreatment is the only method that
 * changes anything after construction, and it rewrites only the drug name label. The button has
 * InputTransparent set, so it does not receive taps itself.
 */
using DynamicData;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard.Views;

/// <summary>
/// Card showing the current drug name and a button for official medicine information.
/// </summary>
public class MyMedicationCard : GridCardView
{
    /// <summary>
    /// Filled only by SetTreatment; it stays empty until that method is first called.
    /// </summary>
    public Label TreatmentLabel;
    public Label CmiLabel;

    public MyMedicationCard() : base(12)
    {
        // There is one Auto row per child. The children use rows 0 to 3 in order, so each row is
        // as tall as its single child.
        this.Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        this.Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        this.Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        this.Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        this.Content.Children.AddRange(
            new Label { Text = "My medication" }
                .Font("Bold", size: 14)
                .Left()
                .Row(0),

            new Label()
                .Font("Regular", size: 14)
                .Left()
                .Margins(0, 0, 0, 4)
                .Row(1)
                .Column(0)
                .Assign(out TreatmentLabel),

            new Label { Text = "Get the latest information on your medicine with Consumer Medication Information from the Therapeutic Goods Administration (TGA) for essential guidance.", TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyBlue }
                .Font("Regular", size: 12)
                .Margins(0, 0, 0, 4)
                .Row(2)
                .Column(0),

            new Button { Text = "Access medication information", TextColor = BraraRen.Mobile.Core.Style.Styles.Instance.AppColours.GreyBlue, InputTransparent = true }
                .SetStyle(SelrefenButtonStyle.Primary)
                .Height(Device.RuntimePlatform == "Android" ? 40 : 32)
                .Font(size: 14)
                .Left()
                .Row(3)
                .Column(0)
            );
    }

    /// <summary>
    /// A null treatment clears the label instead of throwing.
    /// </summary>
    public void SetTreatment(ProgramTreatment treatmentSummary)
    {
        // Each call overwrites the text from the previous call, so the card always shows only the
        // most recent treatment.
        this.TreatmentLabel.Text = treatmentSummary?.DrugName;
    }
}
