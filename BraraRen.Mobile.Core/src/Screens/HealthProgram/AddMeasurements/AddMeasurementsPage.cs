/*
 * Builds a page for logging one or more measurements against a chosen date. The page holds a date
 * field, a list of MeasurementEditor views bound to ViewModel.Measurements, and a submit button
 * wired to SubmitCommand. Reactive subscriptions restyle the button when CanSubmit changes, switch
 * the singular or plural titles as the list size changes, and focus the first editor. The date
 * field is a nearly invisible DatePicker sitting under a FormEntry, and the view model's ForDate
 * is kept in step in both directions.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using Xamarin.CommunityToolkit.Markup;
using Entry = Xamarin.Forms.Entry;
using BraraRen.Mobile.Core.Controls;
using System.Reactive.Linq;
using Xamarin.Forms;
using Grid = Xamarin.Forms.Grid;
using Image = Xamarin.Forms.Image;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using DatePicker = Xamarin.Forms.DatePicker;
using LocalDate = NodaTime.LocalDate;
using Page = Xamarin.Forms.Page;
using ScrollView = Xamarin.Forms.ScrollView;
using StackLayout = Xamarin.Forms.StackLayout;

namespace BraraRen.Mobile.Core.Screens.HealthProgram.AddMeasurements
{
    public class AddMeasurementsPage : SelrefenDetailPage<AddMeasurementsViewModel>
    {
        /// <summary>
        /// Assigned through Assign inside the constructor's layout, so it is set before any
        /// subscription below reads it.
        /// </summary>
        private Button SubmitButton = null!;
        
        /// <summary>
        /// Holds the editors built from Measurements, so later code can find the first
        /// MeasurementEditor to focus.
        /// </summary>
        private BindableStackLayout MeasurementControls = null!;


        protected override bool ExpectedPresentationIsTabbedHint => false;

        protected override bool IncludeBottomPadding => true;

        public AddMeasurementsPage(AddMeasurementsViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            TopHeaderBackButtonView.SetGlyph("close");
            TopHeaderBackButtonView.Command = ViewModel.PopCommand;
            BackgroundColor = Styles.AppColours.BackgroundColour;

            HeaderFontSize = 22f;
            BusyIndicator.Color = Color.White;
            BusyIndicator.TranslationY = 6;
            BusyIndicator.IsVisible = true;
            BusyIndicator.Top();
            BusyIndicator.Opacity = 1d;

            // Sets the opening title; the Measurements subscription later replaces it with the
            // Compact style once the list is non-empty.
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.CompactWithRightContentAndBusyIndicator, "Log measurement");
            
            // Only the ScrollView is added, so it fills the star row and the auto row stays empty.
            Content = new Grid()
            {
                RowDefinitions = GridRowsColumns.Rows.Define(GridLength.Star, GridLength.Auto),
                Children =
                {
                    new ScrollView()
                    {
                        Content = new StackLayout()
                        {
                            Padding = 20,
                            Spacing = 20,
                            Children =
                            {
                                GetDatePicker(ViewModel, DateTime.Today, DateTime.Today, enabled: true),
                                new BindableStackLayout()
                                {
                                    ItemsTemplate = new DataTemplate(() => new MeasurementEditor())
                                }
                                .Bind(
                                    BindableLayout.ItemsSourceProperty,
                                    nameof(ViewModel.Measurements))
                                .Assign(out MeasurementControls),
                                new Button()
                                {
                                    Text = "Log measurements",
                                    Command = ViewModel.SubmitCommand
                                }.SetStyle(SelrefenButtonStyle.Primary)
                                .Assign(out SubmitButton)
                            }
                        }
                    }
                }
            };

            // SynchronizationContext.Current is captured while the constructor runs, so style
            // changes are posted back to that context.
            this.WhenAnyValue(x => x.ViewModel.CanSubmit)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    SubmitButton.SetStyle(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled);
                });
            
            // Empty lists are filtered out, so the opening title stays until measurements exist. A
            // count of 1 gives "Log measurement" and a count of 3 gives "Log measurements".
            this.WhenAnyValue(x => x.ViewModel.Measurements)
                .Where(x => x.Any())
                .Select(x => x.Count)
                .Select(x => x > 1)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(async x =>
                {
                    SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, x ? "Log measurements" : "Log measurement");
                    SubmitButton.Text = x ? "Log measurements" : "Log measurement";

                    // Yielding defers the focus call to a later continuation, after the bindable
                    // layout has had a chance to build editors for the new list.
                    await Task.Yield();
                    MeasurementControls.Children.OfType<MeasurementEditor>().FirstOrDefault()?.FormEntry.Entry.Focus();
                });
        }
        
        /// <summary>
        /// A null maxDate falls back to today as the picker's upper limit, and the lower limit is
        /// fixed at the start of 1900.
        /// </summary>
        public Grid GetDatePicker(AddMeasurementsViewModel viewModel, DateTime? maxDate = null, DateTime defaultDate = default, bool enabled = true)
        {
            FormEntry? formView = null;
            StandardEntry? dateEntry = null;
            DatePicker? datePicker = null;
            // Shared by the handlers below, so focus moves to the first editor only after the
            // first time the picker closes.
            bool firstUnfocus = true;
            
            var grid = new Grid()
            {
                Children =
                {
                    new DatePicker()
                        {
                            // Both children share the grid's single cell, and the FormEntry added
                            // after the picker is drawn over it. At 0.01 opacity the picker stays
                            // in the layout while the entry is what the user sees.
                            Opacity = 0.01,
                            MaximumDate = maxDate ?? DateTime.Today,
                            MinimumDate = new DateTime(1900, 1, 1),
                            Date = defaultDate,
                            IsEnabled = enabled,
                        }
                        .Assign(out datePicker),
                    new FormEntry("Date", null, false)
                        {
                            IsEnabled = enabled
                        }
                        .Assign(out formView)
                }
            };

            // Assign has already set formView in the initializer above, so this dereference does
            // not meet a null.
            dateEntry = formView!.Entry;
            dateEntry.IsEnabled = enabled;
            // Focusing the text entry is redirected: it gives up focus at once, its border is
            // highlighted, and the hidden picker is opened on the main thread.
            dateEntry.Focused += (sender, args) =>
            {
                dateEntry.Unfocus();
                dateEntry.UnfocusedBorderColor = Styles.AppColours.Accent;
                Device.InvokeOnMainThreadAsync(() => datePicker!.Focus());
            };
            // Closing the picker clears the highlight. The first time only, it also moves focus on
            // to the first measurement editor.
            datePicker!.Unfocused += (_, _) =>
            {
                dateEntry.UnfocusedBorderColor = Color.Transparent;
                dateEntry.Unfocus();
                if (firstUnfocus)
                {
                    firstUnfocus = false;
                    MeasurementControls.Children.OfType<MeasurementEditor>().FirstOrDefault()?.Focus();
                }
            };

            // Writes the chosen date into ForDate and shows it in the entry using the "MMM dd
            // yyyy" pattern.
            datePicker.DateSelected += async (sender, args) =>
            {
                viewModel.ForDate = LocalDate.FromDateTime(args.NewDate);
                dateEntry.Text = args.NewDate.ToString("MMM dd yyyy");
            };

            // Skip(1) drops the starting state, so no message appears before the date changes. A
            // Failed state shows the description, and any other state clears it.
            viewModel
                .WhenAnyValue(x => x.ForDateValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(x =>
                {
                    formView.ValidationMessage = x ? viewModel.ForDateValidation.Description : null;
                });

            // Pushes ForDate back to the picker and the text. DistinctUntilChanged drops repeated
            // dates, such as the echo of a value the picker has just set, and ThrottleToUI is
            // given a 0.2 second window.
            viewModel.WhenAnyValue(x => x.ForDate)
                .WhereNotNull()
                .DistinctUntilChanged()
                .ThrottleToUI(_ => TimeSpan.FromSeconds(0.2))
                .Subscribe(x =>
                {
                    datePicker.Date = x.ToDateTimeUnspecified();
                    dateEntry.Text = x.ToString("MMM dd yyyy", null);
                });

            return grid;
        }
    }
}
