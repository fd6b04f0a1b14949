/*
 * Shows a form for given name, surname, an activation code and a date of birth, submitted through
 * the view model's SubmitCommand. Reactive subscriptions on view-model properties restyle the
 * submit button from CanActivate, lock the form while IsUpdating is true, and show each field's
 * validation description once that field fails. The activation code entry has a TextChanged
 * handler that adds or removes a dash after the third character, with a flag that stops the
 * handler from reacting to its own edits. When the page appears, focus goes to the first empty
 * entry.
 */
namespace BraraRen.Mobile.Core.Screens.ActiveScriptList;

using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Helpers.Validation;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using XamarinFastEntrySample.FastEntry;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

/// <summary>
/// Base page for ActiveScriptListEnterActivationDetailsModalPage; the constructor checks for that
/// subtype to swap the back button for a close button.
/// </summary>
public class ActiveScriptListEnterActivationDetailsPage
    : SelrefenDetailPage<ActiveScriptListEnterActivationDetailsViewModel>
{
    /// <summary>
    /// These are filled through Assign(out ...) in SetContent, so they stay null until the
    /// constructor has called it; SetBindings and OnAppearing read them after that.
    /// </summary>
    public FormEntry GivenNameEntry;
    public FormEntry SurnameEntry;
    public FormEntry ActivationCodeEntry;

    public Grid FormContentView;
    public Button SaveButton;

    private ScrollView ScrollView;
    /// <summary>
    /// Belongs to OnActivationCodeTextChanged and is true only while that handler is assigning
    /// entry.Text itself.
    /// </summary>
    private bool _isUpdatingText = false;

    public ActiveScriptListEnterActivationDetailsPage(
        ActiveScriptListEnterActivationDetailsViewModel viewModel,
        IStyles styles
    )
        : base(viewModel, styles)
    {
        SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Connect to My Script List");

        // The modal variant replaces back navigation with a close glyph bound to PopCommand.
        if (this is ActiveScriptListEnterActivationDetailsModalPage)
        {
            TopHeaderBackButtonView.SetGlyph("close");
            TopHeaderBackButtonView.Command = ViewModel.PopCommand;
        }

        // Content must exist before SetBindings, since the subscriptions touch SaveButton, the
        // entries and Content.
        SetContent();
        SetBindings();
    }

    private void SetBindings()
    {
        // The button keeps the same "Connect" caption; only its style switches between Primary and
        // Disabled as CanActivate changes.
        this.WhenAnyValue(x => x.ViewModel.CanActivate)
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                SaveButton.SetState(
                    x
                        ? new SelrefenButtonState(SelrefenButtonStyle.Primary, "Connect")
                        : new SelrefenButtonState(SelrefenButtonStyle.Disabled, "Connect")
                );
            })
            .DisposeWith(Disposables);

        // While saving, the form is dimmed to half opacity and made input-transparent, and the
        // back button is faded out and disabled, so nothing can be edited or dismissed mid-submit.
        this.WhenAnyValue(x => x.ViewModel.IsUpdating)
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                BusyIndicator.IsVisible = x;
                BusyIndicator.IsRunning = x;
                BusyIndicator.Opacity = x ? 1 : 0;
                // FadeTo animates the back button's opacity to 0 or back to 1 over 100 ms, but
                // InputTransparent blocks taps at once rather than after the fade.
                TopHeaderBackButtonView.FadeTo(x ? 00 : 1, 100);
                TopHeaderBackButtonView.InputTransparent = x;

                // Content is the outer grid set in SetContent, so dimming covers the scroll view
                // and the whole form inside it.
                Content.Opacity = x ? 0.5 : 1;
                Content.InputTransparent = x;
            })
            .DisposeWith(Disposables);

        // Skip(1) drops the value WhenAnyValue emits on subscription, so a field shows no message
        // until its validation state changes; any state other than Failed clears the message.
        this.WhenAnyValue(x => x.ViewModel.GivenNameValidation.State)
            .Skip(1)
            .Select(x => x == ValidationState.Failed)
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                GivenNameEntry.ValidationMessage = x
                    ? ViewModel.GivenNameValidation.Description
                    : null;
            })
            .DisposeWith(Disposables);

        // The surname follows the same pattern but reads the SurnameNameValidation property.
        this.WhenAnyValue(x => x.ViewModel.SurnameNameValidation.State)
            .Skip(1)
            .Select(x => x == ValidationState.Failed)
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                SurnameEntry.ValidationMessage = x
                    ? ViewModel.SurnameNameValidation.Description
                    : null;
            })
            .DisposeWith(Disposables);

        this.WhenAnyValue(x => x.ViewModel.ActivationCodeValidation.State)
            .Skip(1)
            .Select(x => x == ValidationState.Failed)
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                ActivationCodeEntry.ValidationMessage = x
                    ? ViewModel.ActivationCodeValidation.Description
                    : null;
            })
            .DisposeWith(Disposables);
    }

    /// <summary>
    /// Builds an outer grid whose star row holds a ScrollView and sets an inner form grid as the
    /// scroll content, so the form scrolls while the outer grid fills the page; controls needed
    /// later are captured into fields with Assign(out ...).
    /// </summary>
    private void SetContent()
    {
        var content = new Grid
        {
            BackgroundColor = Styles.AppColours.BackgroundColour,
            RowSpacing = 0,

            RowDefinitions = Rows.Define(Star, Auto),
            Children =
            {
                new ScrollView { BackgroundColor = Styles.AppColours.BackgroundColour }.Assign(
                    out ScrollView
                ),
            },
        };

        // There are two equal star columns: the name entries share row 1 side by side, and the
        // header, code entry, date-of-birth view and button span both columns. The code entry's
        // MaxLength of 8 matches the longer placeholder form, since "ABC-1234" is 8 characters
        // including the dash.
        var grid = new Grid
        {
            Padding = new Thickness(20, 20),
            RowSpacing = 10,
            ColumnSpacing = 10,

            RowDefinitions = Rows.Define(Auto, Auto, Auto, Auto, Auto, Auto),
            ColumnDefinitions = Columns.Define(Star, Star),
            Children =
            {
                new AslEnterActivationCodeHeaderView(Styles).Row(0).Column(columnSpan: 2),
                new FormEntry(label: "Given Name").Bind(
                    FormEntry.TextProperty,
                    "GivenName"
                )
                    .Assign(out GivenNameEntry)
                    .Row(1)
                    .Column(0),
                new FormEntry(label: "Surname").Bind(
                    FormEntry.TextProperty,
                    "Surname"
                )
                    .Assign(out SurnameEntry)
                    .Row(1)
                    .Column(1),
                new FormEntry(label: "My Script List Activation Code")
                    {
                        Entry =
                        {
                            Placeholder = "ABC-123 or ABC-1234",
                            Keyboard = Keyboard.Plain,
                            TextTransform = TextTransform.Uppercase,
                            Behaviors = { new XamarinFastEntryBehaviour { MaxLength = 8 } },
                        },
                    }
                    .Do(SubscribeToTextChanged)
                    .Bind(
                        FormEntry.TextProperty,
                        "ActivationCode"
                    )
                    .Assign(out ActivationCodeEntry)
                    .Row(2)
                    .Column(columnSpan: 2),
                FormHelpers.GetDateOfBirthView(
                        this.ViewModel,
                        DateTime.Today,
                        DateTime.Today.AddYears(-45)
                    )
                    .Row(3)
                    .Column(columnSpan: 2),
                new Button
                    {
                        Text = "Connect to My Script List",
                        Command = ViewModel.SubmitCommand,
                    }
                    .Assign(out SaveButton)
                    .Row(5)
                    .Column(columnSpan: 2),
            },
        }.Assign(out FormContentView);

        // The ScrollView field was assigned while the outer grid was built, so the form grid can
        // be attached to it only after that.
        this.ScrollView.Content = grid;

        this.Content = content;

        // The handler is attached only to the activation code entry, not the name fields.
        void SubscribeToTextChanged(FormEntry x) => x.Entry.TextChanged += OnActivationCodeTextChanged;
    }

    protected override void OnAppearing()
    {
        // The base runs first, then the search walks FormContentView's descendants in order and
        // takes the first FormEntry whose text is null, empty or whitespace.
        base.OnAppearing();
        // Focus the first empty text box
        var firstEmpty = FormContentView
            .Descendants()
            .OfType<FormEntry>()
            .FirstOrDefault(x => string.IsNullOrWhiteSpace(x.Entry.Text));
        // If every entry already has text, firstEmpty is null and focus stays where it was.
        firstEmpty?.Entry.Focus();
    }

    /// <summary>
    /// Receives TextChanged only from the activation code's inner Entry, not from the FormEntry
    /// wrapper, which is why the sender is type-tested as Entry.
    /// </summary>
    private void OnActivationCodeTextChanged(object sender, TextChangedEventArgs e)
    {
        // Prevent infinite loops since setting the `Text` below will re-invoke this handler.
        if (_isUpdatingText)
            return;

        if (sender is not Entry entry)
            return;

        // Second case below: deleting the auto-inserted dash from "ABC-" leaves "ABC" with old
        // text "ABC-", and the text is cut to "AB", so one backspace removes both the dash and the
        // character before it. The first case skips this input because its old length is 4, not
        // less than 4.
        var value = entry.Text;

        // The flag must be set before assigning entry.Text, because that assignment raises
        // TextChanged again synchronously; cleared afterwards so the next keystroke is handled.
        _isUpdatingText = true;

        // Auto-dash rule: when the third character is typed (old text shorter than 4, no dash
        // yet), append "-", so "AB" + "C" gives "ABC-". Assumes Text and OldTextValue are
        // non-null.
        if (value.Length == 3 && !value.Contains("-") && e.OldTextValue.Length < 4)
            entry.Text = value + "-";
        else if (
            value.Length == 3 && e.OldTextValue.Length == 4 && e.OldTextValue.Last() == '-'
        )
            entry.Text = value.Substring(0, 2);

        // Reached whether or not either branch changed the text, so the flag is never left set
        // after a normal return.
        _isUpdatingText = false;
    }
}
