/*
 * Builds the editable user-profile screen in code and keeps it in step with its view model through
 * ReactiveUI subscriptions and Xamarin.Forms bindings. The constructor first builds the view tree
 * in SetContent, which stores the controls in fields. SetBindings then subscribes to view-model
 * properties and writes into those fields. Last, a ScreenStateManager is created over this page,
 * which hands it the form, error label and busy indicator through IScreenStateView. When the view
 * model publishes a non-null UserProfile, UpdateUi fills the rewards number and badge, while the
 * other fields stay bound by property path.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Humanizer;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;
using BraraRen.Mobile.Core.Screens.Order.Checkout;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

#nullable enable

namespace BraraRen.Mobile.Core.Screens.More.UserProfile
{
    /// <summary>
    /// Implements IScreenStateView for UserProfileDTO so the ScreenStateManager built in the
    /// constructor receives this page's form, error label and busy indicator as its main, error and
    /// loading views.
    /// </summary>
    public class MyProfilePage : SelrefenDetailPage<MyProfileViewModel>, IScreenStateView<UserProfileDTO>
    {
        protected override bool ExpectedPresentationIsTabbedHint => true;

        protected override bool IncludeBottomPadding => false;

        public ScreenStateManager<UserProfileDTO> ScreenStateManager { get; set; }

        /// <summary>
        /// The null-forgiving operator relies on construction order: FormContentView is assigned in
        /// SetContent, which the constructor runs before it creates the ScreenStateManager over
        /// this page.
        /// </summary>
        View IScreenStateView<UserProfileDTO>.MainContent => FormContentView!;

        View IScreenStateView<UserProfileDTO>.ErrorContent => ErrorLabel!;

        ActivityIndicator IScreenStateView<UserProfileDTO>.LoadingContent => BusyIndicator;

        public override Color InnerBackgroundColour => Color.White;

        /// <summary>
        /// The control fields below are nullable because Assign(out ...) inside SetContent fills
        /// them, not their declarations. SetBindings and UpdateUi dereference them without checks,
        /// so both must run only after SetContent.
        /// </summary>
        private Label? ErrorLabel;

        private FormEntry? GivenNameEntry;

        private FormEntry? SurnameEntry;

        private FormEntry? EmailEntry;

        private FormEntry? MobileEntry;

        private FormEntry? RewardsEntry;

        private View? FormContentView;

        private View? SaveButtonFrame;

        private Button? SaveButton;

        private StandardEntry? GenderEntry;

        /// <summary>
        /// Badge inside the rewards entry that shows the verification state; it starts red and
        /// UpdateUi recolours it.
        /// </summary>
        private HighlightView? RewardsStatusView;
        private Label? UpdateRewardsNumberLabel;

        public MyProfilePage(MyProfileViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            SetHeaderStyle(SelrefenDetailPageHeaderStyle.More, "Profile");

            // Order matters: WhenAnyValue emits the current value as soon as it is subscribed, so
            // SetBindings immediately writes to GenderEntry, SaveButton and SaveButtonFrame. Those
            // fields would still be null if SetContent had not run first.
            SetContent();
            SetBindings();
            ScreenStateManager = new ScreenStateManager<UserProfileDTO>(this, ViewModel, Disposables);
        }

        private void SetBindings()
        {
            // Wires the header back button to the view model's BackCommand by property name.
            TopHeaderBackButtonView.BindCommand(nameof(ViewModel.BackCommand), parameterPath: null);

            this.WhenAnyValue(x => x.ViewModel.Gender).Subscribe(x =>
            {
                // Gender is a nullable value. When it has a value, its ToString text is passed
                // through ToHumanString for display; when it is null, the entry's text is cleared.
                GenderEntry.Text = x.HasValue ? x.ToString()!.ToHumanString() : null;
            });

            this.WhenAnyValue(x => x.ViewModel.CanSave).Subscribe(x =>
                    {
                        // Both states keep the text "Update"; only the button style switches
                        // between Primary and Disabled as CanSave changes.
                        SaveButton.SetState(x
                            ? new SelrefenButtonState(SelrefenButtonStyle.Primary, "Update")
                            : new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Update"));
                    })
                .DisposeWith(Disposables);

            // Locks the page while an update runs. For example, isUpdating true makes the busy
            // indicator visible and running, fades the back button to 0 over 100 ms and makes it
            // ignore taps, slides the save bar 100 units down over 250 ms, and halves the
            // content's opacity while blocking input. False reverses each step.
            this.WhenAnyValue(x => x.ViewModel.IsUpdating).Subscribe(isUpdating =>
            {
                BusyIndicator.IsVisible = isUpdating;
                BusyIndicator.IsRunning = isUpdating;
                BusyIndicator.Opacity = isUpdating ? 1 : 0;

                // FadeTo and TranslateTo return tasks that are not awaited, so the animations play
                // on while the handler returns at once.
                TopHeaderBackButtonView.FadeTo(isUpdating ? 0 : 1, 100);
                TopHeaderBackButtonView.InputTransparent = isUpdating;

                SaveButtonFrame.TranslateTo(0, isUpdating ? +100 : 0, 250);

                // Content is the rootGrid assigned in SetContent, which includes the save bar, so
                // no field or button on the page accepts taps until IsUpdating returns to false.
                Content.Opacity = isUpdating ? 0.5 : 1;
                Content.InputTransparent = isUpdating;
            }).DisposeWith(Disposables);

            // Skip(1) drops the value WhenAnyValue emits on subscription, so the starting
            // validation state never shows a message. After that, a Failed state shows the
            // validator's Description and any other state clears the message.
            this.WhenAnyValue(x => x.ViewModel.GivenNameValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => GivenNameEntry.ValidationMessage = x ? ViewModel.GivenNameValidation.Description : null);

            // Same pattern for the surname field, which reads SurnameNameValidation.
            this.WhenAnyValue(x => x.ViewModel.SurnameNameValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => SurnameEntry.ValidationMessage = x ? ViewModel.SurnameNameValidation.Description : null);

            this.WhenAnyValue(x => x.ViewModel.EmailValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => EmailEntry.ValidationMessage = x ? ViewModel.EmailValidation.Description : null);

            this.WhenAnyValue(x => x.ViewModel.MobileValidation.State)
                .Skip(1)
                .Select(x => x == ValidationState.Failed)
                .Subscribe(x => MobileEntry.ValidationMessage = x ? ViewModel.MobileValidation.Description : null);

            // Null profiles are filtered out. ObserveOn captures the synchronization context
            // current while the constructor runs, so UpdateUi is posted back to that thread even
            // if the profile is set from a background task. The null-forgiving operator assumes
            // the page is constructed on a thread that has such a context.
            this
                .WhenAnyValue(x => x.ViewModel.UserProfile)
                .WhereNotNull()
                .ObserveOn(SynchronizationContext.Current!)
                .Subscribe(UpdateUi);
        }

        /// <summary>
        /// Fills only the rewards parts of the form from the profile; the name, email, mobile and
        /// NDSS fields get their values through the path bindings set in SetContent.
        /// </summary>
        private void UpdateUi(UserProfileDTO _)
        {
            var rewardsNumber = _.RewardsSummary.MembershipNumber;
            var verifiedState = _.RewardsSummary.VerifiedState;

            // A null, empty or whitespace membership number shows the text "No Rewards Number" in
            // GreyWeb; any other value is shown unchanged in the primary colour.
            RewardsEntry.Text = !string.IsNullOrWhiteSpace(rewardsNumber) ? rewardsNumber : "No Rewards Number";
            RewardsEntry.TextColor = !string.IsNullOrWhiteSpace(rewardsNumber)
                ? Styles.AppColours.Primary
                : Styles.AppColours.GreyWeb;

            // The match ignores case through ToLower, and ?. turns a null state into null, which
            // falls to the default arm. For example, "VERIFIED" gives ("Verified", Accent), while
            // null or "pending" gives ("Not Verified", SELREFENRed).
            var (state, color) = verifiedState?.ToLower() switch
            {
                "verified" => ("Verified", Styles.AppColours.Accent),
                _ => ("Not Verified", Styles.AppColours.SELREFENRed),
            };
            
            RewardsStatusView.Colour = color;
            RewardsStatusView.Text = state;


            // Sets the footer text again each time a profile arrives; SetContent created the label
            // with the same text.
            UpdateRewardsNumberLabel.Text = "Change Rewards Number";
        }

        /// <summary>
        /// Builds a two-row root grid. The Star row holds the error label and the scrolling form in
        /// the same cell, and the Auto row holds the white save bar, which stays pinned below the
        /// scrolling content.
        /// </summary>
        private void SetContent()
        {
            // The inner form grid binds fields by string paths such as "GivenName" and "Email".
            // These must match property names on the page's binding context, since a mistyped path
            // fails without an exception.
            var rootGrid = new Grid()
            {
                RowSpacing = 0,
                RowDefinitions = Rows.Define(Star, Auto),
                Children =
                {
                    FormHelpers.ErrorLabel("load your user profile")
                        .Row(0)
                        .Assign(out ErrorLabel),

                    new ScrollView()
                    {
                        BackgroundColor = Styles.AppColours.BackgroundColour,
                        Content = new Grid()
                        {
                            Padding = new Thickness(20, 20),
                            RowSpacing = 10,
                            ColumnSpacing = 10,
                            RowDefinitions = Rows.Define(
                                Auto, Auto, Auto, Auto, Auto, Auto, Auto, Auto, Auto, Auto, Auto, Auto, Auto
                            ),
                            ColumnDefinitions = Columns.Define(Star, Star),
                            Children =
                            {
                                new FormEntry("Given Name*", null, false)
                                    .Bind(FormEntry.TextProperty, "GivenName")
                                    .Row(0)
                                    .Column(0)
                                    .Assign(out GivenNameEntry),


                                new FormEntry("Surname*", null, false)
                                    .Bind(FormEntry.TextProperty, "Surname")
                                    .Row(0)
                                    .Column(1)
                                    .Assign(out SurnameEntry),

                                new FormEntry("Contact Email", null, false)
                                    .Invoke(x =>
                                    {
                                        // The contact email is editable and gets the email
                                        // keyboard, unlike the sign-in email below, which is
                                        // display-only.
                                        x.Entry.Keyboard = Keyboard.Email;
                                        x.Entry.IsEnabled = true;
                                    })
                                    .Bind(FormEntry.TextProperty, "Email")
                                    .Column(0)
                                    .Row(1)
                                    .ColumnSpan(2)
                                    .Assign(out EmailEntry),

                                new StackLayout()
                                    .Margins(bottom: -10)
                                    .Invoke(x =>
                                    {
                                        // The sign-in email is shown but cannot be edited: its
                                        // inner Entry is disabled, and the whole FormEntry is
                                        // disabled, ignores input and is half transparent. The
                                        // bottom margin of -10 pulls the links row closer to the
                                        // next row. The stack, including both links, is hidden
                                        // whenever CanChangeEmail is false.
                                        x.Children.Add(new FormEntry("Sign-in Email", null, false)
                                            .Invoke(entry =>
                                            {
                                                entry.Entry.Keyboard = Keyboard.Email;
                                                entry.Entry.IsEnabled = false;
                                            })
                                            .Bind(FormEntry.TextProperty, "SignInEmail")
                                            .Invoke(entry =>
                                            {
                                                entry.InputTransparent = true;
                                                entry.IsEnabled = false;
                                                entry.Entry.Opacity = 0.5;
                                            }));

                                        // In this horizontal row, the expanding BoxView pushes the
                                        // two footer links to opposite ends.
                                        x.Children.Add(new StackLayout
                                        {
                                            Spacing = 1,
                                            Orientation = StackOrientation.Horizontal,
                                            Children =
                                            {
                                                FormHelpers.FooterLabel(
                                                        "Change Sign-in Email")
                                                    .Bind(VisualElement.IsVisibleProperty, nameof(ViewModel.CanChangeEmail))
                                                    .WithNativeTouchEffect(ViewModel.ChangeEmailCommand)
                                                    .Margins(0, 0, 0, 0),
                                                new BoxView().FillExpandHorizontal(),
                                                FormHelpers.FooterLabel("Change Password")
                                                    .Bind(VisualElement.IsVisibleProperty, nameof(ViewModel.CanChangeEmail))
                                                    .WithNativeTouchEffect(ViewModel.ChangePasswordCommand)
                                                    .Margins(0, 0, 0, 0)
                                            }
                                        });
                                    })
                                    .Row(2)
                                    .Column(0)
                                    .ColumnSpan(2)
                                    .Bind(VisualElement.IsVisibleProperty, nameof(ViewModel.CanChangeEmail)),

                                new FormEntry("Mobile Number*", null, false)
                                    .Invoke(x => x.Entry.Keyboard = Keyboard.Telephone)
                                    .FillExpandHorizontal()
                                    .Bind(FormEntry.TextProperty, "Mobile")
                                    .Column(0)
                                    .Row(3)
                                    .ColumnSpan(2)
                                    .Assign(out MobileEntry),

                                FormHelpers.GetGenderView(out GenderEntry, g => ViewModel.Gender = g)
                                    .Row(4)
                                    .Column(0)
                                    .ColumnSpan(2),

                                new FormEntry("Rewards Number", null, false)
                                    .Invoke(x =>
                                    {
                                        // The Entry is disabled, so a tap never opens the
                                        // keyboard; the native touch effect on the FormEntry runs
                                        // ViewRewardsCommand instead. The text is not bound here;
                                        // UpdateUi sets it.
                                        x.Entry.Keyboard = Keyboard.Create(KeyboardFlags.None);
                                        x.Entry.Placeholder = "";
                                        x.Entry.IsEnabled = false;

                                        x.RightEntryContentView.IsVisible = true;

                                        // The badge starts red with no text until UpdateUi
                                        // supplies the verification label and colour.
                                        x.RightEntryContentView.Content = new HighlightView { Colour = Color.Red }
                                            .Assign(out RewardsStatusView)
                                            .Margins(right: 10);
                                    })
                                    .FillExpandHorizontal()
                                    .WithNativeTouchEffect(ViewModel.ViewRewardsCommand)
                                    .Assign(out RewardsEntry)
                                    .Row(5)
                                    .Column(0)
                                    .ColumnSpan(2),

                                FormHelpers.FooterLabel("Change Rewards Number")
                                    .WithNativeTouchEffect(ViewModel.ChangeRewardsCommand)
                                    .Assign(out UpdateRewardsNumberLabel)
                                    .Margins(top: -4, bottom: 12)
                                    .Row(6)
                                    .Column(0)
                                    .ColumnSpan(2),

                                new FormEntry("NDSS Number", null, false)
                                    .Invoke(x =>
                                    {
                                        // Same tap-to-edit pattern as the rewards entry: the Entry
                                        // is disabled, a tap runs SetNdssNumberCommand, and "Tap
                                        // to add" shows while NdssNumber is empty. The footer link
                                        // below is visible whenever NdssNumber is not null, so an
                                        // empty string still shows "Update NDSS Number".
                                        x.Entry.Keyboard = Keyboard.Create(KeyboardFlags.None);
                                        x.Entry.Placeholder = "Tap to add";
                                        x.Entry.IsEnabled = false;
                                        x.Entry.TextColor = Styles.AppColours.Primary;
                                    })
                                    .FillExpandHorizontal()
                                    .WithNativeTouchEffect(ViewModel.SetNdssNumberCommand)
                                    .Bind(FormEntry.TextProperty, "NdssNumber")
                                    .Row(7)
                                    .Column(0)
                                    .ColumnSpan(2),

                                FormHelpers.FooterLabel("Update NDSS Number")
                                    .Bind(VisualElement.IsVisibleProperty, nameof(ViewModel.NdssNumber), BindingMode.OneWay,
                                        (string? x) => x != null)
                                    .WithNativeTouchEffect(ViewModel.SetNdssNumberCommand)
                                    .Margins(0, -4, 0, 12)
                                    .Row(8)
                                    .Column(0)
                                    .ColumnSpan(2),

                                new Label()
                                {
                                    Text = "Order Preferences",
                                    FontSize = 14,
                                    FontFamily = "Semibold"
                                }.Row(9),

                                new CheckoutConfirmationOptionFrameView()
                                {
                                    TitleLabel =
                                    {
                                        Text = "Generic brand preferred",
                                    },
                                    SubtitleLabel =
                                    {
                                        Text =
                                            "Where appropriate, I would prefer a less expensive generic brand.",
                                    },
                                    RightContentView =
                                    {
                                        Content = new Switch().Bind(Switch.IsToggledProperty, "PrefersGenerics")
                                    }
                                }.Margins(0, 0, 0, 20).Row(10).Column(0).ColumnSpan(2),

                                FormHelpers.FooterLabel("Cancel Account")
                                    .WithNativeTouchEffect(ViewModel.DeleteAccountCommand)
                                    .Row(13)
                                    .Column(0)
                                    .ColumnSpan(2)
                            }
                        }
                    }
                    .Assign(out FormContentView)
                    .Row(0),

                    new ContentView
                    {
                        BackgroundColor = Color.White,
                        Content = new Button { Text = "Update", Command = ViewModel.SaveCommand }
                            .Margins(20, 10, 20, 20)
                            .Assign(out SaveButton)
                    }
                        .Assign(out SaveButtonFrame)
                        .Row(1),
                }
            };

            rootGrid.BackgroundColor = Styles.AppColours.BackgroundColour;

            // The IsUpdating handler in SetBindings later dims this same grid and blocks its
            // input.
            Content = rootGrid;
        }

        /// <summary>
        /// Returns a completed task without touching the UI; the profile reaches the screen through
        /// the UserProfile subscription in SetBindings.
        /// </summary>
        public Task OnData(UserProfileDTO data) => Task.CompletedTask;
    }
}
