/*
 * Builds a static support card on a grid: a bold heading, a stack of two fixed notice labels and a
 * full-width FAQ button, each placed in its own auto-sized row. No data is bound and no handler is
 * attached here, so the card only exposes the button for the screen that hosts it to react to
 * taps.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using CommunityToolkit.Mvvm.Messaging;
using DynamicData;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard.Views
{
    public class MySupportCard : GridCardView
    {
        /// <summary>
        /// Set by Assign while the constructor builds the children; the owner must subscribe to its
        /// events, since the card itself wires no action.
        /// </summary>
        public Button ActionButton;
        public MySupportCard() : base(12)
        {
            // Three auto rows match the three children placed at rows 0 to 2, each taking only the
            // height its content needs.
            Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Content.RowSpacing = 12;
            Content.Children.AddRange(new View[]
            {
                new Label{Text = "My support"}
                    .Font(size:14, weight: "Bold")
                    .Left().Row(0),
                new StackLayout()
                {
                    Children =
                    {
                        new Label{Text = "For all information regarding your medication or order, please contact your Greenway Health pharmacy."}
                            .Font(size:14),
                        new Label{Text = "If you are experiencing an emergency please call 000 immediately."}
                            .Font(size:14),
                    }
                }.Left().Row(1),
                new Button{Text = "FAQ"}
                    .Font(size:12, weight: "Bold")
                    .SetStyle(SelrefenButtonStyle.Secondary)
                    .Height(Device.RuntimePlatform == Device.Android ? 40 : 32)
                    .FillHorizontal()
                    .Row(2)
                    .Assign(out ActionButton),
            });

        }
    }
}
