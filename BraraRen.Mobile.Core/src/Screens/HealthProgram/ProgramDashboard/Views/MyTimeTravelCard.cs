/*
 * Shows a debug card with a fixed heading and a label reporting the program day, with or without a
 * time-travel offset. The constructor lays out two auto rows in one column. The day label starts
 * empty and shows nothing until SetTimeTravel is called with the program timing.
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
    public class MyTimeTravelCard : GridCardView
    {
        public Label TimeTravelLabel;
        public Label CmiLabel;
        public MyTimeTravelCard() : base(12)
        {
            Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Content.Children.AddRange(new View[]
            {
                new Label{Text = "[Debug] Time Travel"}
                    .Font(size:14, weight: "Bold")
                    .Left()
                    .Row(0)
                    .Column(0),
                new Label{Text = ""}
                    .Font(size:14)
                    .Left()
                    .Row(1)
                    .Column(0)
                    .Assign(out TimeTravelLabel),
            });
        }

        /// <summary>
        /// Builds the label text from the timing. A null TimeTravel counts as offset 0 and takes
        /// the "Not currently" prefix, and 1 is added so index 0 shows as day 1. Example: index 4
        /// with offset 3 gives "Currently time travelling - effective program day: 8".
        /// </summary>
        public void SetTimeTravel(HealthProgramDTO.ProgramTiming timing)
        {
            string prefix = timing.TimeTravel?.OffsetDays > 0 ? "Currently time travelling - effective program day: " : "Not currently time travelling - program day: ";
            int day = timing.OffsettedDayIndex + (timing.TimeTravel?.OffsetDays ?? 0) + 1;
            TimeTravelLabel.Text = prefix + day;
        }
    }
}
