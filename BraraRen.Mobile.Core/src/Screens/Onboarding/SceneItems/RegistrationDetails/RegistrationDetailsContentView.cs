/*
 * Builds the onboarding registration form and connects it to its view model's properties, commands
 * and validation results. The constructor chooses one of two grid layouts from the view model's
 * sign-in mode and assigns the entry fields as it builds. It then wraps the grid in a scroll view.
 * Only after that does it subscribe to each validation state, because those subscriptions write to
 * the fields the layout assigned. Date of birth and gender use a nearly invisible picker layered
 * under a form entry: focusing the entry hands focus to the picker, and the picker's selection
 * writes back to both the entry text and the view model. The first time each picker closes, focus
 * moves on to the next sibling in the layout grid.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.CommunityToolkit.Markup.LeftToRight;
using Xamarin.Forms;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Extensions;
using BraraRen.Mobile.Core.Extensions.Controls.Grid;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Style;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Controls;
using DynamicData;
using BraraRen.DTO;
using BraraRen.DTO.User;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.RegistrationDetails
{
    /// <summary>
    /// Screen for the registration details step. Every layout, binding and picker handler here
    /// reads from or writes to ViewModel, and colours come from Styles.AppColours.
    /// </summary>
    public class RegistrationDetailsContentView : BaseContentView<RegistrationDetailsViewModel>
    {
        /// <summary>
        /// Set through Assign(out) while a layout is built, and dereferenced later by SetBindings,
        /// so a layout must exist before any binding is made. RewardsEntry is assigned only by
        /// SetLayoutMain and stays null after the Apple sign-in layout.
        /// </summary>
        FormEntry GivenNameEntry, SurnameEntry, EmailEntry, MobileEntry, RewardsEntry;
        /// <summary>
        /// The policy warning assigned by both layouts. SetBindings toggles its visibility instead
        /// of setting a validation message on an entry.
        /// </summary>
        View AcceptPoliciesWarning;
        
        /// <summary>
        /// The order matters. SetGridLayout stores a Grid in Content, the ScrollView then takes
        /// that grid as its own content, and SetBindings runs last because its subscriptions write
        /// to fields that the layout has just assigned.
        /// </summary>
        public RegistrationDetailsContentView(RegistrationDetailsViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            SetGridLayout();
            // Content on the right is the grid just built. It is replaced by a ScrollView holding
            // that grid, so a form taller than the screen can scroll.
            Content = new ScrollView
            {
                Content = Content
            };

            SetBindings();
        }

        public void SetGridLayout()
        {
            // IsAppleSignIn is read once, at construction. If it changes later, the chosen layout
            // is not rebuilt.
            if (ViewModel.IsAppleSignIn) { SetLayoutSignInWithApple(); return; }
            else { SetLayoutMain(); return; }
        }

        //SignInWithApple does not require DOB/Rewards number, only names, email and mobile

        void SetLayoutSignInWithApple()
        {
            // Given name and surname both use Curr() with columns 0 and 1, so they sit side by
            // side in the two equal Star columns. Each later child calls Next() and spans both
            // columns.
            var rower = new Rower();
            // Unlike SetLayoutMain, this grid has no gender picker either, and RewardsEntry is
            // never assigned here. That is why SetBindings checks RewardsEntry for null before
            // subscribing to rewards validation.
            Content = new Grid
            {
                RowSpacing = 20,
                ColumnSpacing = 10,
                Padding = new Thickness(20, 20, 20, 40),
                ColumnDefinitions = Columns.Define(Star, Star),

                Children =
                {
                    //Given Name
                    new FormEntry("Given Name*")
                        .Bind(FormEntry.TextProperty, nameof(ViewModel.GivenName))
                        .Assign(out GivenNameEntry)
                        .Row(rower.Curr()).Column(0),

                    //Surname
                    new FormEntry("Surname*")
                        .Bind(FormEntry.TextProperty, nameof(ViewModel.Surname))
                        .Assign(out SurnameEntry)
                        .Row(rower.Curr()).Column(1),

                    //Email
                    new FormEntry("Contact Email*") { Entry = { Keyboard = Keyboard.Email } }
                        .Bind(FormEntry.TextProperty, nameof(ViewModel.Email))
                        .Assign(out EmailEntry)
                        .Row(rower.Next()).ColumnSpan(2),

                    //Mobile
                    new FormEntry("Mobile Number*") { Entry = { Keyboard = Keyboard.Telephone } }
                        .Bind(FormEntry.TextProperty, nameof(ViewModel.Mobile))
                        .Assign(out MobileEntry)
                        .FillExpandHorizontal()
                        .Row(rower.Next()).ColumnSpan(2),

                    //Accepts T&Cs

                    GetTermsAndConditionsView()
                        .Row(rower.Next()).ColumnSpan(2),

                    //T&C validation message
                    new HighlightView
                    { 
                        TranslationY = -15,
                        Colour = Styles.AppColours.SELREFENRed,
                        Text = "You must accept the policies to proceed.",
                        IsVisible = false
                    }
                        .Row(rower.Next()).ColumnSpan(2)
                        .Assign(out AcceptPoliciesWarning)
                }
            }
                .AutoStackRows();
        }


        /// <summary>
        /// Full form with date of birth, gender and rewards number added between mobile and the
        /// policies. Child order matters here because GotoNextField walks Children in insertion
        /// order: the date grid is followed by the gender grid, and the gender grid by the rewards
        /// entry.
        /// </summary>
        void SetLayoutMain()
        {
            var rower = new Rower();
            // Matches the Apple layout except for bottom padding, which is 240 on Android and 40
            // on other platforms.
            Content = new Grid
            {
                RowSpacing = 20,
                ColumnSpacing = 10,
                Padding = new Thickness(20, 20, 20, Device.RuntimePlatform == Device.Android ? 240 : 40),
                ColumnDefinitions = Columns.Define(Star, Star),
                
                Children =
                {
                    //Given Name
                    new FormEntry("Given Name*")
                        .Bind(FormEntry.TextProperty, nameof(ViewModel.GivenName))
                        .Assign(out GivenNameEntry)
                        .Row(rower.Curr()).Column(0),

                    //Surname
                    new FormEntry("Surname*")
                        .Bind(FormEntry.TextProperty, nameof(ViewModel.Surname))
                        .Assign(out SurnameEntry)
                        .Row(rower.Curr()).Column(1),

                    //Email
                    new FormEntry("Contact Email*") { Entry = { Keyboard = Keyboard.Email } }
                        .Bind(FormEntry.TextProperty, nameof(ViewModel.Email))
                        .Assign(out EmailEntry)
                        .Row(rower.Next()).ColumnSpan(2),
                    
                    //Mobile
                    new FormEntry("Mobile Number*") { Entry = { Keyboard = Keyboard.Telephone } }
                        .Bind(FormEntry.TextProperty, nameof(ViewModel.Mobile))
                        .Assign(out MobileEntry)
                        .FillExpandHorizontal()
                        .Row(rower.Next()).ColumnSpan(2),
                    
                    //Date of birth
                    GetDateOfBirthView()
                        .Row(rower.Next()).ColumnSpan(2),
                    
                    //Gender
                    GetGenderView()
                        .Row(rower.Next()).Column(0).ColumnSpan(2),
                    
                    //Rewards number
                    new FormEntry("Rewards Number") { Entry = { Keyboard = Keyboard.Create(KeyboardFlags.None), ReturnType = ReturnType.Done } }
                        .Bind(FormEntry.TextProperty, nameof(ViewModel.RewardsNumber))
                        .Assign(out RewardsEntry)
                        .FillExpandHorizontal()
                        .Row(rower.Next()).ColumnSpan(2),
                    
                    //Accepts T&Cs
                    
                    GetTermsAndConditionsView()
                        .Row(rower.Next()).ColumnSpan(2),
                    
                    //T&C validation message
                    new HighlightView
                    { 
                        TranslationY = -15,
                        Colour = Styles.AppColours.SELREFENRed,
                        Text = "You must accept the policies to proceed.",
                        IsVisible = false
                    }
                        .Row(rower.Next()).ColumnSpan(2)
                        .Assign(out AcceptPoliciesWarning)
                }
            }
                .AutoStackRows();
        }

        /// <summary>
        /// WhenAnyValue emits the current state as soon as it is subscribed, and each subscription
        /// skips that first value, so no message appears until a validation state actually changes.
        /// A Failed state shows that validation's Description on its entry; any other state clears
        /// the message by setting null.
        /// </summary>
        void SetBindings()
        {
            // Each binding sits in its own try block. If setting up one binding throws, the
            // exception is logged through the view model with a label naming that binding, and the
            // bindings after it are still set up.
            try
            {
                this.WhenAnyValue(x => x.ViewModel.GivenNameValidation.State)
                    .Skip(1)
                    .Select(x => x == ValidationState.Failed)
                    .Subscribe(x => GivenNameEntry.ValidationMessage = x ? ViewModel.GivenNameValidation.Description : null);
            }
            catch(Exception ex)
            {
                ViewModel.LogError(ex, "Error setting GivenNameValidation binding");
            }

            try
            {
                this.WhenAnyValue(x => x.ViewModel.SurnameNameValidation.State)
                    .Skip(1)
                    .Select(x => x == ValidationState.Failed)
                    .Subscribe(x => SurnameEntry.ValidationMessage = x ? ViewModel.SurnameNameValidation.Description : null);
            }
            catch(Exception ex)
            {
                ViewModel.LogError(ex, "Error setting SurnameNameValidation binding");
            }

            try
            {
                this.WhenAnyValue(x => x.ViewModel.EmailValidation.State)
                    .Skip(1)
                    .Select(x => x == ValidationState.Failed)
                    .Subscribe(x => EmailEntry.ValidationMessage = x ? ViewModel.EmailValidation.Description : null);
            }
            catch(Exception ex)
            {
                ViewModel.LogError(ex, "Error setting EmailValidation binding");
            }

            try
            {
                this.WhenAnyValue(x => x.ViewModel.MobileValidation.State)
                    .Skip(1)
                    .Select(x => x == ValidationState.Failed)
                    .Subscribe(x => MobileEntry.ValidationMessage = x ? ViewModel.MobileValidation.Description : null);
            }
            catch(Exception ex)
            {
                ViewModel.LogError(ex, "Error setting MobileValidation binding");
            }
            
            // Null in the Apple sign-in layout, which has no rewards entry, so this subscription
            // is made only for the main layout.
            if (RewardsEntry is not null)
            {
                try
                {
                    this.WhenAnyValue(x => x.ViewModel.RewardsValidation.State)
                        .Skip(1)
                        .Select(x => x == ValidationState.Failed)
                        .Subscribe(x => RewardsEntry.ValidationMessage = x ? ViewModel.RewardsValidation.Description : null);
                }
                catch(Exception ex)
                {
                    ViewModel.LogError(ex, "Error setting RewardsValidation binding");
                }
            }
            
            try
            {
                // Drives the warning view rather than a text message. The warning is visible while
                // the acceptance validation is Failed and hidden for every other state.
                this.WhenAnyValue(x => x.ViewModel.AcceptsTermsValidation.State)
                    .Skip(1)
                    .Select(x => x == ValidationState.Failed)
                    .Subscribe(x => AcceptPoliciesWarning.IsVisible = x);
            }
            catch(Exception ex)
            {
                ViewModel.LogError(ex, "Error setting AcceptsTermsValidation binding");
            }
        }

        /// <summary>
        /// Row 0 holds the required policy consent, row 1 the marketing consent, and row 2 the
        /// legal links across both columns. In each consent row, a BoxView spanning both columns is
        /// added before the checkbox and label, so taps on empty parts of the row reach it and run
        /// the toggle command for that row. Each checkbox is two-way bound to its consent flag and
        /// takes focus when its checked state changes. In the last label, the Terms of Use, Privacy
        /// Policy and Collection Statement spans run their view commands, while the "&amp;" span
        /// has no tap gesture.
        /// </summary>
        View GetTermsAndConditionsView()
        {
            return new Grid
            {
                InputTransparent  = false,
                ColumnDefinitions = Columns.Define(Auto, Star),
                RowDefinitions = Rows.Define(Auto, Star),
                Children =
                {
                    //Some haxx to get the grid to only track the checkbox taps
                    new BoxView{ InputTransparent  = false }.Column(0,2).Row(0).FillExpand().BindTapGesture(nameof(ViewModel.ToggleAcceptTermsCommand)),
                    
                    new CheckBox
                    {
                        Scale = 1.15,
                        TranslationX = 8,
                        Color = Styles.AppColours.Accent
                    }
                        .Right().Top()
                        .Margin(0)
                        .Column(0)
                        .Row(0)
                        .Bind(CheckBox.IsCheckedProperty, nameof(ViewModel.AcceptsTerms))
                        .Invoke(x => x.CheckedChanged += (_, _) => x.Focus()),
                    
                    new Label
                    {
                        TextColor = Styles.AppColours.TextColour, MaxLines = 4,
                        FormattedText = new FormattedString
                        {
                            Spans =
                            {
                                new Span
                                {
                                    // Tapping the consent sentence toggles acceptance just as the
                                    // checkbox does. The Privacy Policy span after it opens the
                                    // policy instead of toggling.
                                    TextColor = Styles.AppColours.TextColour,
                                    FontSize = 14,
                                    Text = "I consent to the collection and use of my transactions (including medicines purchased and other health information) as detailed in the ",
                                    FontFamily = "Regular"
                                }.BindTapGesture(nameof(ViewModel.ToggleAcceptTermsCommand)),
                                
                                new Span
                                {
                                    FontSize = 12,
                                    Text = "Privacy Policy.",
                                    FontFamily = "Semibold",
                                    TextColor = Styles.AppColours.Accent,
                                    TextDecorations = TextDecorations.Underline
                                }.BindTapGesture(nameof(ViewModel.ViewPrivacyPolicyCommand))
                            }
                        }
                    }.Row(0).Column(1).Left(),
                    
                    //Some haxx to get the grid to only track the checkbox taps
                    new BoxView{ InputTransparent  = false }.Column(0,2).Row(1).FillExpand().BindTapGesture(nameof(ViewModel.ToggleConsentRewardsPlusMarketingCommand)),
                    
                    new CheckBox
                    {
                        Scale = 1.15,
                        TranslationX = 8,
                        Color = Styles.AppColours.Accent
                    }
                        .Right().Top()
                        .Margin(0)
                        .Column(0)
                        .Row(1)
                        .Bind(CheckBox.IsCheckedProperty, nameof(ViewModel.ConsentsToRewardsPlusMarketing))
                        .Invoke(x => x.CheckedChanged += (_, _) => x.Focus()),
                    
                    new Label
                    {
                        TextColor = Styles.AppColours.TextColour, MaxLines = 4,
                        FormattedText = new FormattedString
                        {
                            Spans =
                            {
                                new Span
                                {
                                    // Tapping this sentence runs the same marketing toggle as the
                                    // BoxView behind row 1. This consent has no validation
                                    // subscription in SetBindings, unlike AcceptsTerms.
                                    TextColor = Styles.AppColours.TextColour,
                                    FontSize = 14,
                                    Text = "I consent to my personal information (including health information) being used for direct marketing as part of my Rewards Plus membership.",
                                    FontFamily = "Regular"
                                }.BindTapGesture(nameof(ViewModel.ToggleConsentRewardsPlusMarketingCommand)),
                            }
                        }
                    }.Row(1).Column(1).Left(),
                    
                    new Label
                    {
                        TextColor = Styles.AppColours.TextColour, MaxLines = 6,
                        VerticalOptions = Xamarin.Forms.LayoutOptions.Start,
                        FormattedText = new FormattedString
                        {
                            Spans =
                            {
                                new Span{ FontSize = 12, Text = "By continuing I accept the ", FontFamily = "Regular", TextColor = Styles.AppColours.TextColour },
                                new Span
                                {
                                    FontSize = 12,
                                    Text = "Terms of Use,",
                                    FontFamily = "Semibold",
                                    TextColor = Styles.AppColours.Accent,
                                    TextDecorations = TextDecorations.Underline
                                }.BindTapGesture(nameof(ViewModel.ViewTermsOfUseCommand)),
                                new Span{ FontSize = 12, Text = " and ", FontFamily = "Regular", TextColor = Styles.AppColours.TextColour },
                                new Span{ FontSize = 12, Text = "acknowledge receipt of the", FontFamily = "Regular", TextColor = Styles.AppColours.TextColour },
                                new Span
                                {
                                    FontSize = 12,
                                    Text = " Privacy Policy ",
                                    FontFamily = "Semibold",
                                    TextColor = Styles.AppColours.Accent,
                                    TextDecorations = TextDecorations.Underline
                                }.BindTapGesture(nameof(ViewModel.ViewPrivacyPolicyCommand)),
                                new Span
                                {
                                    FontSize = 12,
                                    Text = "&",
                                    FontFamily = "Semibold",
                                    TextColor = Styles.AppColours.Accent,
                                    TextDecorations = TextDecorations.Underline
                                },
                                new Span
                                {
                                    FontSize = 12,
                                    Text = " Collection Statement.",
                                    FontFamily = "Semibold",
                                    TextColor = Styles.AppColours.Accent,
                                    TextDecorations = TextDecorations.Underline
                                }.BindTapGesture(nameof(ViewModel.ViewCollectionStatementCommand))
                            }
                        }
                    }.Left().Margin(2).Column(0, 2).Row(2)
                }
            };
        }
        

        /// <summary>
        /// Returns a grid that layers a FormEntry over a DatePicker. The entry only displays the
        /// chosen date and passes focus to the picker. Selectable dates run from the 1900 minimum
        /// up to 14 years before today, so a date 13 years back cannot be picked. The picker opens
        /// on the date 45 years before today.
        /// </summary>
        public Grid GetDateOfBirthView()
        {
            // These locals are captured by the handlers below. Because firstUnfocus is created per
            // call, each date grid advances focus only once.
            FormEntry formView = null;
            StandardEntry dateEntry = null;
            DatePicker datePicker = null;
            var firstUnfocus = true;

            // The DatePicker is added before the FormEntry, so the entry draws on top of it in the
            // same cell.
            var grid = new Grid
            {
                Children =
                {
                    new DatePicker
                    {
                        // Near-zero opacity keeps the picker practically invisible while it stays
                        // in the layout so it can be focused programmatically.
                        Opacity = 0.01,
                        MaximumDate = DateTime.Today.AddYears(-14),
                        MinimumDate = new DateTime(1900, 1, 1),
                        Date = DateTime.Today.AddYears(-45)
                    }.Assign(out datePicker),

                    new FormEntry("Date of Birth").Assign(out formView)
                }
            };

            // The StandardEntry inside the form entry. The handlers restyle its border and write
            // the formatted date into it.
            dateEntry = formView.Entry;

            // Focusing the entry drops focus straight away, so no text input starts. It marks the
            // border with the accent colour while the picker is open, then queues the picker's
            // Focus on the main thread, which opens the platform date dialog.
            dateEntry.Focused += (sender, args) =>
            {
                dateEntry.Unfocus();
                dateEntry.UnfocusedBorderColor = Styles.AppColours.Accent;
                Device.InvokeOnMainThreadAsync(() => datePicker.Focus());
            };

            // When the date dialog closes, the border highlight is removed. Only the first close
            // moves focus to the next field; later closes leave focus where it is.
            datePicker.Unfocused += (_, _) =>
            {
                dateEntry.UnfocusedBorderColor = Color.Transparent;
                dateEntry.Unfocus();

                if (firstUnfocus)
                {
                    firstUnfocus = false;
                    // In the main layout the next sibling is the gender grid. Its entry is
                    // focused, and that entry's own Focused handler then opens the gender picker,
                    // chaining the two pickers.
                    GotoNextField(grid);
                }
            };

            datePicker.DateSelected += async (sender, args) =>
            {
                // The picker's DateTime is converted to a NodaTime LocalDate, which keeps the
                // calendar date without the time of day.
                ViewModel.DateOfBirth = NodaTime.LocalDate.FromDateTime(args.NewDate);
                // "MMM dd yyyy" gives the abbreviated month name from the current culture, a
                // two-digit day and a four-digit year, separated by spaces.
                dateEntry.Text = (args.NewDate).ToString("MMM dd yyyy");
            };
            
            // Same pattern as in SetBindings, placed here because formView exists only inside this
            // method. A Failed date-of-birth validation shows its Description under the entry.
            this.WhenAnyValue(x => x.ViewModel.DateOfBirthValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => formView.ValidationMessage = x ? ViewModel.DateOfBirthValidation.Description : null);
            
            return grid;
        }


        /// <summary>
        /// Same hidden-picker arrangement as the date of birth, using a Picker that lists one
        /// GenderOption for each Gender value, Unset included, and displays each through its
        /// Display text.
        /// </summary>
        public Grid GetGenderView()
        {
            FormEntry formView = null;
            StandardEntry genderEntry = null;
            Picker genderPicker = null;
            var firstUnfocus = true;

            var grid = new Grid
            {
                Children =
                {
                    new Picker
                    {
                        // Enum.GetValues returns the values ordered by their underlying numbers,
                        // and that is the order the picker lists them in. ItemDisplayBinding reads
                        // Display from each GenderOption.
                        Opacity = 0.01,
                        ItemsSource = Enum.GetValues(typeof(Gender)).OfType<Gender>().Select(x => new GenderOption { Gender = x }).ToList(),
                        ItemDisplayBinding = new Binding("Display"),
                        Title = "Gender"
                    }.Bottom().Assign(out genderPicker),

                    new FormEntry("Gender").Assign(out formView)                                           
                }
            };

            // The inner StandardEntry. It is restyled while the picker is open and shows the
            // chosen option's Display text.
            genderEntry = formView.Entry;

            // As for the date entry: drop focus, highlight the border, and open the picker on the
            // main thread.
            genderEntry.Focused += (sender, args) =>
            {
                genderEntry.Unfocus();
                genderEntry.UnfocusedBorderColor = Styles.AppColours.Accent;
                Device.InvokeOnMainThreadAsync(() => genderPicker.Focus());
            };

            // The highlight is cleared on every close, but focus moves to the next field only on
            // the first close.
            genderPicker.Unfocused += (_, _) =>
            {
                genderEntry.UnfocusedBorderColor = Color.Transparent;
                genderEntry.Unfocus();

                if (firstUnfocus)
                {
                    firstUnfocus = false;
                    GotoNextField(grid);
                }
            };

            // SelectedItem is cast to GenderOption. The entry shows its Display text, so Unset
            // appears as "Select...", and the view model receives the underlying enum value.
            genderPicker.SelectedIndexChanged += async (sender, args) =>
            {
                genderEntry.Text = ((GenderOption)genderPicker.SelectedItem).Display.ToString();
                ViewModel.Gender = ((GenderOption)genderPicker.SelectedItem).Gender;
            };

            return grid;
        }

        /// <summary>
        /// Finds the sibling that follows thisField in its parent grid's Children, by insertion
        /// order rather than by row. A FormEntry gets its inner Entry focused. A Grid gets the
        /// Entry of its first FormEntry focused, which for the date and gender grids opens their
        /// picker. Anything else, or the absence of a later sibling, leaves focus unchanged.
        /// </summary>
        void GotoNextField(View thisField)
        {
            // if there's an input view right next to this one, focus
            // on that view, otherwise do nothing

            var nextField = (thisField.Parent as Grid).Children.SkipWhile(x => x != thisField).Skip(1).FirstOrDefault();

            if (nextField != null)
            {
                switch (nextField)
                {
                    //focus next FormEntry
                    case FormEntry formEntry:
                        formEntry.Entry.Focus();
                        break;

                    //next field is a grid containing a FormEntry and a DatePicker or Picker
                    case Grid grid:
                        // First() throws if the grid holds no FormEntry. The date and gender grids
                        // built here each contain exactly one.
                        grid.Children.OfType<FormEntry>().First().Entry.Focus();
                        break;

                    default:
                        break;
                }
            }
        }


        /// <summary>
        /// Wraps a Gender value so the picker can display each item through ItemDisplayBinding on
        /// Display. The selected item is cast back to this type to read Gender.
        /// </summary>
        public class GenderOption
        {
            public Gender Gender { get; set; }

            /// <summary>
            /// Unset is shown as the prompt "Select...". Every other value uses its enum name
            /// made readable by ToHumanString.
            /// </summary>
            public string Display => Gender switch
            {
                Gender.Unset => "Select...",
                _ => Gender.ToString().ToHumanString()
            };
        }
    }
}
