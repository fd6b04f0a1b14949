/*
 * Shows a card warning that the program may no longer be relevant once the user stops the named
 * drug, with a red-outlined button to leave. The card stays hidden from construction until
 * SetSuitability receives a treatment, which fills the description with the drug name and reveals
 * the card, and a null treatment hides it again. Taps on the button are handled outside the card,
 * through the public ActionButton.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using CommunityToolkit.Mvvm.Messaging;
using DynamicData;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using HealthProgramDTO = BraraRen.DTO.HealthProgram.HealthProgram;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard.Views
{
    public class ProgramSuitabilityCard : GridCardView
    {
        public Button ActionButton;
        /// <summary>
        /// Private, so its text changes only through SetSuitability; it starts with no text.
        /// </summary>
        Label DescriptionLabel;
        public ProgramSuitabilityCard() : base(12)
        {
            Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Content.RowSpacing = 12;
            Content.Children.AddRange(new View[]
            {
                new Label{Text = "Program suitability"}
                    .Font(size:14, weight: "Bold")
                    .Left()
                    .Row(0),
                new Label{}
                    .Font(size:14)
                    .Left()
                    .Row(1)
                    .Assign(out DescriptionLabel),
                new Button
                {
                    Text = "Leave program",
                    BorderColor = Styles.Instance.AppColours.SELREFENRed,
                    TextColor = Styles.Instance.AppColours.SELREFENRed,
                    BackgroundColor = Color.White,
                    BorderWidth = 1,
                }
                    .Font(size:12, weight: "Bold")
                    .Height(Device.RuntimePlatform == Device.Android ? 40 : 32)
                    .Row(2)
                    .FillHorizontal()
                    .Assign(out ActionButton),
            });
            
            // Hidden by default so an empty description never shows before a treatment is known.
            IsVisible = false;
        }

        /// <summary>
        /// Can be called repeatedly: each call sets visibility to match the current treatment and
        /// rewrites the whole text, naming treatment.DrugName twice in the sentence.
        /// </summary>
        public void SetSuitability(HealthProgramDTO.ProgramTreatment? treatment)
        {
            if (treatment is null)
            {
                IsVisible = false;
                return;
            }
            
            IsVisible = true;
            DescriptionLabel.Text = $"The Weight Care Program provides support for people using {treatment.DrugName}. If you are no longer taking {treatment.DrugName} this program may no longer be relevant to you. Please consider leaving the program. ";
        }
    }
}
