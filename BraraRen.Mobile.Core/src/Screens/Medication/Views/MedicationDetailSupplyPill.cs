/*
 * Shows a medication's supply-tracking status as a card, with a status line and an Update link on
 * top and the days remaining and run-out date below. Whenever the view model's Medication changes,
 * Test works out the tracking state, fades the labels, and animates the card's height from its old
 * size to its new one before the new visibility and status text take effect. Tapping Update hands
 * the view model to the injected editor and stores any medication it returns, which starts that
 * refresh again.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.DTO.Medication;
using BraraRen.Mobile.Core.Helpers;
using BraraRen.Mobile.Core.Helpers.ViewDiff;
using Operation = BraraRen.Mobile.Core.Helpers.Operation;
using BraraRen.Mobile.Core.Screens.Medication.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Sharpnado.MaterialFrame;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Medication.Views
{
    public class MedicationDetailSupplyPill : ReactiveContentView<MedicationViewModel>
    {
        readonly IProvideSupplyTrackingEditor _editor;

        MaterialFrame MainFrame;
        Grid MainGrid;
        public Label TrackingStatusLabel;
        public Label UpdateLabel;

        public Label SupplyRemainingLabel;
        public Label SupplyRunsOutOnLabel;

        protected IAppColourSet AppColours => global::BraraRen.Mobile.Core.Style.Styles.Instance.AppColours;
        /// <summary>
        /// True until the first Test call ends, which makes the first height animation zero length
        /// so the initial layout appears without motion.
        /// </summary>
        bool first = true;

        public MedicationDetailSupplyPill(
            IProvideSupplyTrackingEditor editor
            )
        {
            _editor = editor;

            new MaterialFrame
            {
                Padding = 10,
                Elevation = 0,
                HasShadow = false,
                Content = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions = Rows.Define(
                        Auto,
                        Auto
                        ),

                    Children =
                    {
                        new Label {FontSize = 14 }.Left()
                            .Assign(out TrackingStatusLabel)
                            .Row(0),

                        new Label { Text = "Update", TextColor = AppColours.Accent, TextDecorations = TextDecorations.Underline, FontSize = 14 }
                            .TapGesture(gr =>
                            {
                                gr.Tapped += async (a, b) =>
                                {
                                    // Blocks further taps on the whole card while the editor is
                                    // awaited, so a second update cannot start until this one
                                    // returns.
                                    InputTransparent = true;
                                    var result = await editor.DoSupplyTrackingUpdate(ViewModel);
                                    // Only a successful result carrying a non-null medication
                                    // replaces Medication, which fires the WhenAnyValue
                                    // subscription below and refreshes the card.
                                    if (result is { Outcome: Operation.Outcome.Success, Payload: { } med }) ViewModel.Medication = med;
                                    InputTransparent = false;
                                };
                            })
                            .Assign(out UpdateLabel)
                            .TextRight().Padding(10)
                            .Margin(-10)
                            .Right()
                            .Row(0),

                        new Label { FontSize = 16, TextColor = Color.Red }
                            .Left()
                            .Margins(0, 8, 0, 0)
                            .Assign(out SupplyRemainingLabel)
                            .Row(1),

                        new Label { FontSize = 16 }
                            .Right()
                            .TextRight()
                            .Margins(0, 8, 0, 0)
                            .Assign(out SupplyRunsOutOnLabel)
                            .Row(1)

                    }
                }.Assign(out MainGrid)
            }.Assign(out MainFrame);

            Content = MainFrame;


            // Runs Test whenever ViewModel.Medication resolves to a new value, on the
            // synchronization context captured during construction, because Test writes labels and
            // starts animations.
            this.WhenAnyValue(x => x.ViewModel.Medication)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(m =>
                {
                    this.Test();
                });
        }

        public void Test()
        {
            try
            {
                // Tracking only when Supply exists and is enabled, so a null Supply counts as not
                // tracking.
                var state = ViewModel.Medication.Supply is { Enabled: true } stat
                    ? MedicationSupplyTrackingState.Tracking
                    : MedicationSupplyTrackingState.NotTracking;
                // The labels are written only while tracking, and otherwise keep their old text
                // but fade out and are hidden below. For example, 5 days remaining gives "5 days"
                // and today plus 5 days as a short weekday, two-digit day and short month.
                if (ViewModel.Medication.Supply is { Enabled: true } s)
                {
                    SupplyRemainingLabel.Text = $"{s.CurrentSupplyRemaining()} days";
                    SupplyRunsOutOnLabel.Text = DateTime.Today.AddDays(s.CurrentSupplyRemaining()).ToString("ddd dd MMM");
                }

                ViewDiffMachine machine = new();

                var vis = state == MedicationSupplyTrackingState.Tracking;

                string newstate = state switch
                {
                    MedicationSupplyTrackingState.Tracking => "You'll run out of supply in",
                    MedicationSupplyTrackingState.NotTracking => "Not tracking supply",
                };
                // The status label fades out only when its text will change, and it fades back in
                // when the height animation finishes.
                if (newstate != TrackingStatusLabel.Text)
                    TrackingStatusLabel.FadeTo(0, 100);

                // The two visibilities and the status text are handed to the machine with their
                // target values instead of being set here. delta.Delta pairs the card's old and
                // new IsVisible and Height, the heights become the animation range, and
                // delta.Apply is called only once the animation ends.
                var delta =
                    machine.GetDelta(this, x => new { x.IsVisible, x.Height }, (o, n) => new { Old = o, New = n },
                        (x => x.SupplyRemainingLabel.IsVisible, vis),
                        (x => x.SupplyRunsOutOnLabel.IsVisible, vis),
                        (x => x.TrackingStatusLabel.Text, newstate)
                    );

                // After a 50 ms delay the row 1 labels fade to match vis, running alongside the
                // height animation.
                Task.Delay(TimeSpan.FromSeconds(0.05))
                    .ContinueWith(_ =>
                    {
                        SupplyRemainingLabel.FadeTo(vis ? 1 : 0, 100);
                        SupplyRunsOutOnLabel.FadeTo(vis ? 1 : 0, 100);
                    });

                // Drives the height request from the old height to the new one with a cubic
                // ease-out, ticking every 8 ms for 333 ms, or 0 ms on the first call.
                new Animation(
                    x => this.Height(x),
                    delta.Delta.Old.Height,
                    delta.Delta.New.Height,
                        Easing.CubicOut
                    )
                    .Commit(this, "doit", 8, first ? 0u : 333u, Easing.Linear
                        , finished: (_, _) =>
                        {
                            // Applies the deferred changes, then resets the height request to -1
                            // so the card sizes to its content again, and fades the status label
                            // back in.
                            delta.Apply();
                            this.Height(-1);
                            TrackingStatusLabel.FadeTo(1, 100);
                        });

            }
            catch (Exception ex)
            {
            }
            // Cleared even when an exception was caught, so every later call animates over 333 ms.
            first = false;
        }
    }
}
