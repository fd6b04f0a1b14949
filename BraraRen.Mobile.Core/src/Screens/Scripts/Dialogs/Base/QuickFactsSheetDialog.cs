/*
 * Builds a bottom-sheet dialog that lists quick facts over a dimmed full-screen backdrop, using a
 * QuickFactsSheetDialogViewModel as its binding context. When a view model is bound, the sheet is
 * built and placed in the padded overlay container, and the view model's Dismiss hook is wired to
 * complete the dialog. The presentation and dismissal animations slide that sheet vertically, so
 * they do nothing until the sheet exists.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using AiForms.Dialogs;
using AiForms.Dialogs.Abstractions;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scripts.Dialogs.Base;

/// <summary>
/// One row of the sheet; each item in the view model's Facts collection is rendered by a
/// QuickFactView through the item template.
/// </summary>
public record QuickFact(string Icon, string Title, string Description);

public class QuickFactsSheetDialogView : DialogView
{
    private readonly ContentView _dialogContainer;
    /// <summary>
    /// Set by GetPromptView and read by both animations; it stays null until a view model is bound.
    /// </summary>
    private View _promptView;

    public QuickFactsSheetDialogViewModel ViewModel => (QuickFactsSheetDialogViewModel)BindingContext;

    public QuickFactsSheetDialogView()
    {
        HorizontalLayoutAlignment = LayoutAlignment.Fill;
        VerticalLayoutAlignment = LayoutAlignment.Fill;

        // Base blackout overlay covers the whole screen
        Content = new ContentView
        {
            BackgroundColor = Color.Black.MultiplyAlpha(0.25)
        }
        .Paddings(0, Device.RuntimePlatform == Device.Android ? 20 : 60, 0, 0).FillExpand()
        .Assign(out _dialogContainer);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (ViewModel is null)
            return;
            
        _dialogContainer.Content = GetPromptView();

        IsCanceledOnTouchOutside = true;

        // Gives the view model a way to close the dialog itself by completing the dialog notifier.
        ViewModel.Dismiss = async () =>
        {
            DialogNotifier.Complete();
        };
    }
    
    public override async void RunPresentationAnimation()
    {
        base.RunPresentationAnimation();

        if (_promptView == null)
            return;

        // present prompt from off-screen
        _promptView.TranslationY = _promptView.Height * 2;

        // The sheet starts at twice its own height below its resting place, pauses for 100 ms,
        // then eases up to zero offset over 250 ms; a 400-unit-high sheet starts 800 units down.
        await Task.Delay(100);
        await _promptView.TranslateTo(0, 0, 250, Easing.CubicOut);
    }

    public override async void RunDismissalAnimation()
    {
        base.RunDismissalAnimation();

        if (_promptView == null)
            return;

        // Slides the sheet down by one sheet height over 250 ms; because the method is async void,
        // callers cannot await the slide.
        await _promptView.TranslateTo(0, _promptView.Height, 250, Easing.CubicOut);
    }

    /// <summary>
    /// DismissCommand and ContinueCommand are read directly from ViewModel when the sheet is built,
    /// so a view model must be bound first and later command replacements are not picked up; text
    /// properties are bound instead and follow changes.
    /// </summary>
    public View GetPromptView()
    {
        var dialog = new Frame { BackgroundColor = Color.White, CornerRadius = 20 };

        var content = new Grid();

        content.RowDefinitions = Rows.Define(
            Auto, // close
            Auto, // title
            Auto, // intro
            Star, // content
            Auto // cta
        );

        // No Row is set, so this tappable icon sits in row 0 at the top-right and runs
        // DismissCommand.
        content.Children.Add(new Label()
            {
                Text = "\uF00D",
                FontFamily = "fa6-regular",
                FontSize = 24,
                TextColor = Styles.Instance.AppColours.GreyWeb,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
            }
            .Size(40)
            .Margins(top: 16, right: 16)
            .Top().End()
            .WithNativeTouchEffect(ViewModel.DismissCommand)
        );

        content.Children.Add(new Label { TextColor = Styles.Instance.AppColours.Accent }
                .Font("Semibold", 24)
                .Margin(20, 0)
                .Row(1)
                .Bind(nameof(ViewModel.Title))
        );

        content.Children.Add(new Label { FontSize = 14, LineHeight = 1.125 }
                .Font("Regular")
                .Margin(20, 0)
                .Row(2)
                .Bind(nameof(ViewModel.Intro))
                .Bind(IsVisibleProperty, nameof(ViewModel.Intro), convert: (string intro) => !string.IsNullOrEmpty(intro))
        );

        // The star row takes the remaining height and scrolls, so a long fact list does not push
        // the button off the sheet.
        content.Children.Add(new ScrollView
            {
                Padding = new Thickness(20, 16, 20, 0),
                Content = new BindableStackLayout
                    {
                        ItemsTemplate = new DataTemplate(() => new QuickFactView(Styles.Instance))
                    }
                    .Bind(BindableLayout.ItemsSourceProperty, nameof(ViewModel.Facts))
            }
            .Row(3)
        );

        // The button is hidden only when CtaText is null; an empty string still shows a button
        // with no text.
        content.Children.Add(new Button { Command = ViewModel.ContinueCommand }
                .SetStyle(SelrefenButtonStyle.Secondary)
                .Margins(20, 10, 20, 20)
                .Row(4)
                .Bind(Button.TextProperty, nameof(ViewModel.CtaText))
                .Bind(IsVisibleProperty, nameof(ViewModel.CtaText), convert: (string x) => x != null)
        );

        dialog.Content = content;

        return _promptView = dialog;
    }

    private async Task Close()
    {
        DialogNotifier.Complete();
    }
}
