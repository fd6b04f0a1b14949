/*
 * Lays out the checkout confirmation options on the primary-coloured background: a greeting with a
 * pharmacist-only warning and agreement checkbox, a generic-brand switch card, two physical-script
 * reminders and a note-to-pharmacist card. User input goes to the view model: the checkbox and
 * switch handlers call its methods, and tapping the note card runs its EditNotesCommand through a
 * binding. State comes back through the public setter methods, which show or hide sections and
 * refresh the note summary. Those setters use element fields captured with Assign while the
 * constructor builds the tree, so they rely on construction having completed.
 */
using System;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Container.Markers;
using BraraRen.Mobile.Core.Screens.PhotoScript.Views;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout;

public class CheckoutConfirmationOptionsView : BaseContentView<CheckoutConfirmationViewModel>, IRegisterAsSelf
{
    public Action<bool> OnGenericBrandPreferenceSelected { get; set; }
    public Action<bool> OnPharmacistWarningSelected { get; set; }
    private Label PharmacistOnlyWarningLabel;
    private Label PharmacistOnlyWarningAgreeLabel;
    private Label PleaseCheckYourOrderLabel;
    /// <summary>
    /// Public so callers can read or change its checked state. TogglePharmacistOnlyMedicines shows
    /// it only while the warning is displayed.
    /// </summary>
    public CheckBox AgreeToPharmacistOnlyCheckBox;

    private Frame WarningFrame;

    private CheckoutConfirmationOptionFrameView GenericBrandOptionView;
    private CheckoutConfirmationOptionFrameView NoteOptionView;

    private Switch GenericBrandSwitch;

    /// <summary>
    /// Both reminders use the same view type. The constructor argument is false here and true for
    /// the paper-script reminder, and each one is shown or hidden by its own setter.
    /// </summary>
    private BringPhysicalScriptReminderView BringPhotoScriptReminderView;
    private BringPhysicalScriptReminderView BringPaperScriptFromMySLReminderView;

    public CheckoutConfirmationOptionsView(CheckoutConfirmationViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        // The page and the warning frame share the primary colour, so the frame only stands out
        // through its border.
        BackgroundColor = Styles.AppColours.Primary;

        Content = new StackLayout
                  {
                      Spacing = 10,
                      Padding = 20,
                      Children =
                      {
                          new Frame
                          {
                              // The warning text and "Please check your order" share row 1;
                              // TogglePharmacistOnlyMedicines shows exactly one of them.
                              BackgroundColor = Styles.AppColours.Primary,
                              BorderColor = Styles.AppColours.TextOnPrimaryColour,
                              Padding = new Thickness(10, 0, 10, 5),
                              Content = new Grid
                                        {
                                            RowDefinitions = Rows.Define(Auto, Auto, Auto),
                                            ColumnDefinitions = Columns.Define(Auto, Star),
                                            ColumnSpacing = 0,
                                            Children =
                                            {
                                                new Label
                                                {
                                                    // Bound to UserFirstName and formatted, so "Sam"
                                                    // becomes "Hi Sam"; a null name gives "Hi ".
                                                    FontSize = 16, FontFamily = "Semibold",
                                                    TextColor = Styles.AppColours.TextOnPrimaryColour,
                                                    Text = ""
                                                }
                                                    .Margins(0, 10, 0, 0)
                                                    .Row(0).Column(0).ColumnSpan(2)
                                                    .Bind(nameof(CheckoutConfirmationViewModel.UserFirstName), convert: (string x) => $"Hi {x}")
                                                ,

                                                new Label
                                                {
                                                    FontSize = 14,
                                                    TextColor = Styles.AppColours.TextOnPrimaryColour,
                                                    Text = "One or more products in your order are Pharmacist Only Medicines. Your pharmacist will contact you within 48 hours to determine your therapeutic need before your order can be accepted. This is not required if you have a prescription from your doctor. "
                                                }
                                                    .Row(1).Column(0).ColumnSpan(2)
                                                    .Assign(out PharmacistOnlyWarningLabel),

                                                new Label
                                                {
                                                    FontSize = 14,
                                                    TextColor = Styles.AppColours.TextOnPrimaryColour,
                                                    Text = "Please check your order"
                                                }
                                                    .Row(1).Column(0).ColumnSpan(2)
                                                    .Assign(out PleaseCheckYourOrderLabel),
                                                new CheckBox
                                                {
                                                    Color = Styles.AppColours.Accent
                                                }
                                                    .CenterVertical()
                                                    .Row(2).Column(0)
                                                    .Invoke(x =>
                                                                x.CheckedChanged += PharmacistOnlyWarningToggled)
                                                    .Assign(out AgreeToPharmacistOnlyCheckBox),

                                                new Label
                                                {
                                                    TranslationX = -4,
                                                    FontSize = 14,
                                                    TextColor = Styles.AppColours.TextOnPrimaryColour,
                                                    Text = "I agree with these terms"
                                                }
                                                    .CenterVertical()
                                                    .Row(2).Column(1)
                                                    .Assign(out PharmacistOnlyWarningAgreeLabel),
                                            }
                                        }
                          }.Assign(out WarningFrame),

                          new CheckoutConfirmationOptionFrameView
                          {
                              TitleLabel =
                              {
                                  Text = "Generic brand preferred"
                              },
                              SubtitleLabel =
                              {
                                  Text = "Where appropriate, I would prefer a less expensive generic brand."
                              },
                              RightContentView =
                              {
                                  Content = new Switch()
                                            .Invoke(x =>
                                                        x.Toggled += GenericBrandPreferenceToggled)
                                            .Assign(out GenericBrandSwitch)
                              }
                          }.Assign(out GenericBrandOptionView),

                          new BringPhysicalScriptReminderView(false).Assign(out BringPhotoScriptReminderView),
                          new BringPhysicalScriptReminderView(true).Assign(out BringPaperScriptFromMySLReminderView),

                          new CheckoutConfirmationOptionFrameView
                          {
                              TitleLabel =
                              {
                                  Text = "Note to pharmacist"
                              },
                              SubtitleLabel =
                              {
                                  Text = "",
                                  TextColor = Styles.AppColours.GreyWeb
                              },
                              RightContentView =
                              {
                                  Content = new Label
                                            {
                                                Text = "Add", FontSize = 14, TextDecorations = TextDecorations.Underline,
                                                TextColor = Styles.AppColours.Accent
                                            }
                              }
                          }.BindTapGesture(nameof(CheckoutConfirmationViewModel.EditNotesCommand))
                          .Assign(out NoteOptionView)
                      }
                  };
    }

    /// <summary>
    /// Switch.Toggled also fires when IsToggled is changed from code. Because of this,
    /// SetGenericBrandOption passing a new value also reaches SetGenericPreference.
    /// </summary>
    private void GenericBrandPreferenceToggled(object sender, ToggledEventArgs e) => ViewModel.SetGenericPreference(e.Value);

    /// <summary>
    /// CheckedChanged likewise fires when IsChecked is set from code, so a caller changing the
    /// public checkbox also updates the view model's agreement state.
    /// </summary>
    private void PharmacistOnlyWarningToggled(object sender, CheckedChangedEventArgs e) =>
        ViewModel.AgreeToPharmacistOnlyMedicinesRequirement(e.Value);

    /// <summary>
    /// With display true, the warning text, checkbox and agree label are shown, and the "Please
    /// check your order" label that shares their row is hidden. With display false, that label is
    /// shown and the others are hidden.
    /// </summary>
    public void TogglePharmacistOnlyMedicines(bool display, bool accepted)
    {
        PharmacistOnlyWarningLabel.IsVisible = display;
        AgreeToPharmacistOnlyCheckBox.IsVisible = display;
        PharmacistOnlyWarningAgreeLabel.IsVisible = display;
        PleaseCheckYourOrderLabel.IsVisible = !display;
        // When the warning is hidden, the border takes the background colour, so the frame outline
        // disappears into the page.
        WarningFrame.BorderColor = display ? Styles.AppColours.TextOnPrimaryColour : Styles.AppColours.Primary;
        
        // The -10 bottom margin cancels the StackLayout's spacing of 10, so the shrunken frame
        // leaves no extra gap before the generic-brand card. Showing the warning again resets the
        // margin to 0.
        WarningFrame.Margins(0, 0, 0, display ? 0 : -10);
    }

    public void SetShowPhysicalScriptReminderView(bool display)
    {
        // Only the photo-script reminder changes here; the paper-script reminder has its own
        // setter below.
        BringPhotoScriptReminderView.IsVisible = display;
    }

    public void SetShowPaperScriptFromMySLReminderView(bool display)
    {
        BringPaperScriptFromMySLReminderView.IsVisible = display;
    }
    
    /// <summary>
    /// The switch value is set before visibility, so a hidden option still carries the view model's
    /// value. If that value differs from the current one, Toggled fires and passes it back to
    /// SetGenericPreference.
    /// </summary>
    public void SetGenericBrandOption(bool display, bool value)
    {
        GenericBrandSwitch.IsToggled = value;
        GenericBrandOptionView.IsVisible = display;
    }

    public void SetNoteDisplay(string note, bool callToDiscuss)
    {
        // The summary counts as present if the note has visible text or a call is requested. For
        // example, note "  " with callToDiscuss false gives display false: the subtitle is hidden
        // and the link reads "Add".
        var display = !string.IsNullOrWhiteSpace(note) || callToDiscuss;
        // The Label cast in the next statement relies on the note card's right slot holding the
        // Label created in the constructor.
        NoteOptionView.SubtitleLabel.IsVisible = display;
        ((Label)NoteOptionView.RightContentView.Content).Text = display ? "Edit" : "Add";
        // Assigning the note here fills the subtitle label through the frame view's
        // OnPropertyChanged. The line below may then extend it.
        NoteOptionView.SubtitleLabelText = note;

        if (callToDiscuss)
        {
            // With note null and callToDiscuss true, the text "\r\nCall me to discuss my order" is
            // trimmed to just the request. With note "Ring bell", the two parts stay on separate
            // lines.
            NoteOptionView.SubtitleLabelText = $"{NoteOptionView.SubtitleLabelText}\r\nCall me to discuss my order".Trim();
        }
    }
}
