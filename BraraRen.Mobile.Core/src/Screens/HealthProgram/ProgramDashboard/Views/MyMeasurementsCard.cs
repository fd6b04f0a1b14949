/*
 * Shows a card titled "My measurements" with up to two MeasurementView items in the middle row and
 * a log button below them. SetMeasurements reconciles the existing MeasurementView children
 * against the snapshot by MeasurementKind. It reuses matched views, creates views for new kinds
 * and drops the rest, then places the views in one or two columns.
 */
using System.Linq;
using DynamicData;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.ProgramDashboard.Views;

public class MyMeasurementsCard : GridCardView
{
    public Button LogMeasurementButton;

    /// <summary>
    /// These enums stand in for numeric grid indexes; their values 0, 1 and 2 follow declaration
    /// order.
    /// </summary>
    public enum GridRow { Above, Content, Below };
    public enum GridColumn { Left, Right };

    public MyMeasurementsCard() : base(12)
    {
        Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        Content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        Content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        Content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        Content.RowSpacing = 16;
        Content.Children.AddRange(
            new Label { Text = "My measurements" }
                .Font("Bold", size: 14)
                .Left()
                .Row(GridRow.Above)
                .Column(0, 2),

            new Button() { Text = "Log measurement" }
                .Height(Device.RuntimePlatform == "Android" ? 40 : 32)
                .Font(size: 14)
                .SetStyle(SelrefenButtonStyle.Primary)
                .Row(GridRow.Below)
                .Column(0, 2)
                .Assign(out LogMeasurementButton));
    }

    public void SetMeasurements(ProgramDashboardProgressSnapshot snapshot)
    {
        var measurements = snapshot.LatestMeasurements.ToList();

        // An empty snapshot hides the whole card and leaves its existing children untouched.
        if (measurements.Count == 0)
        {
            IsVisible = false;
            return;
        }

        IsVisible = true;

        // Only the first two measurements are kept, one for each grid column.
        measurements = measurements.Take(2).ToList();
        // Takes a snapshot of the current views. The update callback removes each matched view
        // from this list, so whatever is left afterwards is stale and is dropped by the final
        // loop.
        var allExisting = Content.Children.OfType<MeasurementView>().ToList();
        allExisting
            .Diff(measurements, x => x.Measurement.MeasurementKind, x => x.MeasurementKind)
            .Apply(
                Content.Children.OfType<MeasurementView>(),
                add: (_, m) => Content.Children.Add(new MeasurementView().Do(x => x.SetMeasurement(m))),
                remove: (_, m) => Content.Children.Remove(m),
                update: (_, v, m) => v.Do(x => allExisting.Remove(x)).SetMeasurement(m)
                );

        var visible = Content.Children.OfType<MeasurementView>().ToList();

        // A single view spans both columns; otherwise the first goes left and the second right.
        if (visible.Count == 1)
        {
            visible[0].Row(GridRow.Content).Column(0, 2);
        }
        else
        {
            visible[0].Row(GridRow.Content).Column(GridColumn.Left);
            visible[1].Row(GridRow.Content).Column(GridColumn.Right);
        }

        foreach (var toRemove in allExisting)
        {
            Content.Children.Remove(toRemove);
        }
    }
}
