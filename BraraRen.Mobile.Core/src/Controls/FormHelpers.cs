/*
 * Builds Xamarin.Forms views with the CommunityToolkit markup helpers: simple labels, plus
 * date-of-birth and gender fields that each put a nearly invisible native picker under a form
 * entry in one Grid cell. Tapping the entry gives up focus and opens the picker, and a pick is
 * written to the entry text and to the view model or a callback. After a picker's first close,
 * GotoNextField focuses the grid's next sibling, so these grids must sit directly in a
 * Layout<View>.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Controls.Card;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.Markers;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using BraraRen.Mobile.Core.Services.Branch;
using BraraRen.Mobile.Core.Style;
using NodaTime;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls {
    public class FormHelpers {
        public static Label DashboardSectionHeader(string text) {
            return new Label {
                Text = text,
                FontFamily = "Semibold",
                FontSize = 16
            }.Margin(20, 0);
        }
        /// <summary>
        /// Starts at zero opacity and lets touches through, so it holds its space without showing;
        /// e.g. "save" gives "Unable to save." with "Please try again later." on a second line.
        /// </summary>
        public static Label ErrorLabel(string activity) {
            return new Label {
                FontFamily = "Semibold",
                Opacity = 0,
                Text = $"Unable to {activity}.\r\nPlease try again later.",
                TextColor = Styles.Instance.AppColours.SELREFENRed,
                FontSize = 14,
                InputTransparent = true
            }.Center().TextCenter().Margin(20);
        }

        public static Label FooterLabel(string text) {
            return new Label {
                InputTransparent = false,
                BackgroundColor = Color.Transparent,
                Text = text,
                FontSize = 14,
                TextDecorations = TextDecorations.Underline
            }.Top().Left();
        }
        
        /// <summary>
        /// maxDate defaults to fourteen years before today; enabled applies to both picker and
        /// entry, goToNextField allows the one-time advance after the first close, and onFocused
        /// gets the entry each time the picker opens.
        /// </summary>
        public static Grid GetDateOfBirthView<TViewModel>(TViewModel viewModel,DateTime? maxDate = null, DateTime defaultDate = default, bool enabled = true, bool goToNextField = true, Action<Entry> onFocused = null) where TViewModel : IViewModel, IHaveDateOfBirthWithValidation {
            StandardEntry dateEntry = null;
            DatePicker datePicker = null;
            var firstUnfocus = true;
            BraraRen.Mobile.Core.Playground.Controls.Input.FormEntry formView;
            var g = new Grid {
                Children = {
                    new DatePicker() {
                        Opacity = 0.01,
                        MaximumDate = maxDate ?? DateTime.Today.AddYears(-14),
                        MinimumDate = new DateTime(1900, 01, 01),
                        Date = defaultDate,
                        IsEnabled = enabled
                    }.Assign(out datePicker),
                    new BraraRen.Mobile.Core.Playground.Controls.Input.FormEntry("Date of Birth", null) {
                        IsEnabled = enabled
                    }.Assign(out formView)
                }
            };

            dateEntry = formView.Entry;
            dateEntry.IsEnabled = enabled;
            
            // The entry is never typed into: it drops focus at once, takes an accent border as a
            // highlight, and hands focus to the hidden picker through a call queued on the main
            // thread.
            dateEntry.Focused += (sender, args) => {
                dateEntry.Unfocus();
                dateEntry.UnfocusedBorderColor = Styles.Instance.AppColours.Accent;


                Device.InvokeOnMainThreadAsync(() => {
                    datePicker.Focus();
                    onFocused?.Invoke(formView.Entry);
                });
            };

            datePicker.Unfocused += (a, b) => {
                dateEntry.UnfocusedBorderColor = Color.Transparent;
                dateEntry.Unfocus();

                // Only the first close moves focus on; later open-and-close cycles leave focus
                // alone.
                if (firstUnfocus) {
                    firstUnfocus = false;
                    if (goToNextField) {
                        GotoNextField(g);
                    }
                }
            };
            
            // A pick updates the view model and the text, e.g. 5 March 2000 shows as "Mar 05 2000"
            // under an English culture.
            datePicker.DateSelected += async (sender, args) => {
                viewModel.DateOfBirth = LocalDate.FromDateTime(args.NewDate);
                dateEntry.Text = args.NewDate.ToString("MMM dd yyyy"); 
            };

            // WhenAnyValue emits the current state at once, and Skip(1) drops it so no message
            // shows before a change; after that, Failed shows the description and any other state
            // clears it.
            viewModel.WhenAnyValue(x => x.DateOfBirthValidation.State).Skip(1).Select(x => x == ValidationState.Failed).Subscribe(x => {
                formView.ValidationMessage = x ? viewModel.DateOfBirthValidation.Description : null;
            });

            // Mirrors a DateOfBirth set elsewhere, including its value at subscription; null is
            // filtered out, so clearing it leaves the last date shown.
            viewModel.WhenAnyValue(x => x.DateOfBirth).WhereNotNull().Subscribe(x => {
                datePicker.Date = x.Value.ToDateTimeUnspecified();
                dateEntry.Text = x.Value.ToString("MMM dd yyyy", null);
            });
            return g;
        }
        public static Grid GetGenderView(out StandardEntry outGenderEntry, Action<Gender> onSelection = null) {
            BraraRen.Mobile.Core.Playground.Controls.Input.FormEntry formView;
            outGenderEntry = null;
            Picker genderPicker = null;
            var firstUnfocus = true;

            var g = new Grid {
                Children = {
                    new Picker {
                        Opacity = 0.01,
                        ItemsSource = Enum.GetValues(typeof(Gender)).OfType<Gender>().Select(x => new GenderOption {
                            Gender = x
                        }).ToList(),
                        ItemDisplayBinding = new Binding("Display"),
                        Title = "Gender",
                    }.Bottom().Assign(out genderPicker),
                    new BraraRen.Mobile.Core.Playground.Controls.Input.FormEntry("Gender", null).Assign(out formView)
                }
            };
            // C# forbids capturing an out parameter in a lambda, so the handlers below use the
            // local copy.
            var genderEntry = outGenderEntry = formView.Entry;
            outGenderEntry.Focused += (sender, args) => {
                genderEntry.Unfocus();
                genderEntry.UnfocusedBorderColor = Styles.Instance.AppColours.Accent;

                Device.InvokeOnMainThreadAsync(() => genderPicker.Focus());
            };

            genderPicker.Unfocused += (a, b) => {
                genderEntry.UnfocusedBorderColor = Color.Transparent;
                genderEntry.Unfocus();

                if (firstUnfocus) {
                    firstUnfocus = false;
                    GotoNextField(g);
                }
            };

            // Picking Unset shows "Select..." and still reports Gender.Unset to onSelection.
            genderPicker.SelectedIndexChanged += async (sender, args) => {
                var option = (GenderOption) genderPicker.SelectedItem;
                genderEntry.Text = option.Display.ToString();
                onSelection?.Invoke(option.Gender);
            };

            return g;
        }

        /// <summary>
        /// A FormEntry sibling gets its inner entry focused, and a Grid sibling gets its first
        /// FormEntry's entry focused, which for grids built above opens their picker; anything else
        /// does nothing.
        /// </summary>
        private static void GotoNextField(View thisField) {
            // SkipWhile passes everything up to thisField and Skip(1) drops it; when thisField is
            // last, FirstOrDefault gives null and the default branch runs.
            var nextField = (thisField.Parent as Layout<View>).Children.SkipWhile(x => x != thisField).Skip(1).FirstOrDefault();
            Action focusNext;
            switch (nextField) {
                case BraraRen.Mobile.Core.Playground.Controls.Input.FormEntry cardEntry:
                    focusNext = () => cardEntry.Entry.Focus();
                    break;
                
                case Grid subGrid:
                    focusNext = () => subGrid.Children.OfType<BraraRen.Mobile.Core.Playground.Controls.Input.FormEntry>().First().Entry.Focus();
                    break;
                
                default:
                    focusNext = () => { };
                    break;
            }
            focusNext();
        }

        public class GenderOption {
            public Gender Gender { get; set; }

            public string Display => Gender == Gender.Unset ? "Select..." : Gender.ToString().ToHumanString();
        }
    }
}
