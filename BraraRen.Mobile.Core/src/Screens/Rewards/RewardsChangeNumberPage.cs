/*
 * Builds the change-rewards-number screen as a rounded card and wires it to its view model. The
 * card holds a title, instructions, an upper-cased number entry, a submit button and contact
 * labels. SetContent must run before SetBindings, because the bindings use the TitleLabel,
 * RewardsNumberEntry and LinkRewardsNumberButton fields that SetContent fills through Assign.
 * Typed text flows through the RewardsNumber binding into the view model. CanLinkRewardsNumber and
 * RewardsValidation flow back to restyle the button and to show or clear the entry's error, and
 * CurrentRewardsNumber animates into the title.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Rewards;

public class RewardsChangeNumberPage : SelrefenDetailPage<RewardsChangeNumberViewModel>
{
    /// <summary>
    /// Created with empty text; its text is set only by the CurrentRewardsNumber subscription in
    /// SetBindings.
    /// </summary>
    public Label TitleLabel;

    public Label DescriptionLabel;

    public FormEntry RewardsNumberEntry;
    public Button LinkRewardsNumberButton;

    public RewardsChangeNumberPage(RewardsChangeNumberViewModel viewModel, IStyles styles) :
        base(viewModel, styles)
    {
        SetHeaderStyle(SelrefenDetailPageHeaderStyle.Compact, "Change Rewards Number");

        SetContent();
        SetBindings();
    }

    private void SetContent()
    {
        // The stack spacing is 16, but the final contact label has a top margin of -12, which
        // leaves a 4-unit gap so it sits tight under the "Having issues" heading.
        Content = new Frame
        {
            Margin = new Thickness(20),
            Padding = new Thickness(20),
            HasShadow = false,
            CornerRadius = 20,
            Content = new StackLayout
            {
                Spacing = 16,
                Children =
                {
                    DialogLabel("", true, true).Assign(out TitleLabel),
                    DialogLabel("Please enter your card number.\r\nWe will then send a verification code to the email address or mobile number associated with your Rewards card.").Assign(out DescriptionLabel),
                    DialogEntry(Keyboard.Chat).Bind(FormEntry.TextProperty, nameof(ViewModel.RewardsNumber)).Assign(out RewardsNumberEntry),
                    new Button
                    {
                        Command = ViewModel.LinkRewardsNumberCommand
                    }.Invoke(
                        x =>
                        {
                            // The starting style reads CanLinkRewardsNumber once at build time,
                            // while it still holds its default of false, so the button starts
                            // Disabled. Later changes come only from the subscription in
                            // SetBindings.
                            x.SetState(new SelrefenButtonState(
                                ViewModel.CanLinkRewardsNumber
                                    ? SelrefenButtonStyle.Primary
                                    : SelrefenButtonStyle.Disabled, "Change Rewards Number")
                            );
                        }).Assign(out LinkRewardsNumberButton).AsyncWrapped(),
                    DialogLabel("Having issues with Rewards?", true),
                    DialogLabel("support@rewards-help.example\r\n1800 000 000").Margins(0, -12, 0, 0)
                }
            }
        };
    }

    private void SetBindings()
    {
        // Focus is requested after a 0.3 s delay and on the main thread so the keyboard opens once
        // the page is shown. The returned task is discarded, and the null check covers the entry
        // not being assigned.
        _ = Task.Delay(TimeSpan.FromSeconds(0.3)).ContinueWith(_ =>
            Device.InvokeOnMainThreadAsync(() => RewardsNumberEntry is not null && RewardsNumberEntry.Entry.Focus())
        );

        this.WhenAnyValue(x => x.ViewModel.CurrentRewardsNumber)
            // ReSharper disable once PossibleNullReferenceException
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                // Before InitializeAsync sets a number, the value is null, which interpolates to
                // an empty second line under the heading.
                BraraRen.Mobile.Core.Extensions.LabelExtensions.TransitionChangedLabels((TitleLabel, $"Your current Rewards number\r\n{x}")
                ).FireAndForgetSafeAsync();
            });

        this.WhenAnyValue(x => x.ViewModel.CanLinkRewardsNumber)
            .Subscribe(x =>
            {
                if (LinkRewardsNumberButton is not null)
                {
                    // Only the style changes with validity; the button's existing text is passed
                    // back in so it stays the same.
                    LinkRewardsNumberButton.SetState(
                        new SelrefenButtonState(x ? SelrefenButtonStyle.Primary : SelrefenButtonStyle.Disabled,
                            LinkRewardsNumberButton.Text)).FireAndForgetSafeAsync();
                }
            });

        // Skip(1) drops the value WhenAnyValue emits on subscribe, so no error shows before the
        // user types. A Failed state shows the rule's description, and any other state clears the
        // message.
        this.WhenAnyValue(x => x.ViewModel.RewardsValidation.State)
            .Skip(1)
            .Select(x => x == Helpers.Validation.ValidationState.Failed)
            .Subscribe(x =>
            {
                if (RewardsNumberEntry != null)
                {
                    RewardsNumberEntry.ValidationMessage = x ? ViewModel.RewardsValidation.Description : null;
                }
            });

        this.WhenAnyValue(x => x.ViewModel.RewardsValidation.State)
            .Skip(1)
            .Select(x => x == Helpers.Validation.ValidationState.Failed)
            .Subscribe(x =>
            {
                if (RewardsNumberEntry != null)
                {
                    RewardsNumberEntry.ValidationMessage = x ? ViewModel.RewardsValidation.Description : null;
                }
            });

        this.WhenAnyValue(x => x.ViewModel.RewardsValidation.State)
            .Where(x => x == Helpers.Validation.ValidationState.Passed)
            .Subscribe(x =>
            {
                // A Passed state drops focus from the entry, which closes the keyboard once the
                // number matches.
                RewardsNumberEntry?.Entry.Unfocus();
            });
    }

    /// <summary>
    /// Styles the entry as a large, centred, spell-check-free field whose return key reads Done,
    /// with its validation text centred underneath.
    /// </summary>
    private FormEntry DialogEntry(Keyboard keyboardType)
    {
        var result = new FormEntry(false)
        {
            IsVisible = true
        };

        result.Entry.BackgroundColor = Styles.AppColours.GreyBlue.MultiplyAlpha(0.05);
        result.Entry.HorizontalTextAlignment = TextAlignment.Center;
        result.Entry.FontFamily = "Semibold";
        result.Entry.FontSize = 18;
        // This upper-casing affects display only; the view model's RewardsNumber setter
        // upper-cases the stored value separately.
        result.Entry.TextTransform = TextTransform.Uppercase;
        result.Entry.Keyboard = keyboardType;
        result.Entry.IsSpellCheckEnabled = false;
        result.Entry.ReturnType = ReturnType.Done;
        result.ValidationView.Label.HorizontalTextAlignment = TextAlignment.Center;

        return result;
    }

    /// <summary>
    /// The bold flag picks the "Semibold" font over "Regular", and the large flag picks size 16
    /// over 14. The title label uses both flags.
    /// </summary>
    public Label DialogLabel(string text, bool bold = false, bool large = false)
    {
        return new Label
            {
                Text = text,
                FontFamily = bold ? "Semibold" : "Regular",
                FontSize = large ? 16 : 14
            }
            .Center()
            .TextCenter();
    }
}
