/*
 * Renders an ActionSheetDialogViewModel as a white rounded card, aligned to the bottom of a dimmed
 * container. When the binding context becomes a view model, the view builds the card from its
 * configuration and sets tap-outside cancelling from AllowCancel. It also gives the view model a
 * Dismiss callback that completes the dialog notifier. The presentation and dismissal animations
 * slide the card, held in _promptView, vertically by its own height. Each button sends cancel
 * actions to CancelCommand and all other actions to SelectActionCommand.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using AiForms.Dialogs;
using AiForms.Dialogs.Abstractions;
using BraraRen.Mobile.Core.Extensions;
using Nito.Disposables;
using Nito.Disposables.Internals;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.ActionSheet;
using ContentView = Xamarin.Forms.ContentView;

public class ActionSheetDialogView : DialogView, IDialog
{
    /// <summary>
    /// The full-size container with a quarter-opacity black background and 100 units of top
    /// padding; it hosts the card built by GetPromptView.
    /// </summary>
    private readonly ContentView _dialogContainer;
    /// <summary>
    /// Set only inside GetPromptView and null until a view model is bound, so both animations
    /// return early before then.
    /// </summary>
    private View _promptView;

    private ActionSheetDialogViewModel ViewModel => BindingContext as ActionSheetDialogViewModel;

    public ActionSheetDialogView()
    {
        HorizontalLayoutAlignment = LayoutAlignment.Center;
        VerticalLayoutAlignment = LayoutAlignment.Center;

        Content = new ContentView
        {
            BackgroundColor = Color.Black.MultiplyAlpha(0.25),
        }.Paddings(top: 100)
        .FillExpand()
        .Assign(out _dialogContainer);
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        // The card is rebuilt on every binding-context change to a non-null view model, replacing
        // any earlier card and the _promptView reference.
        if (ViewModel != null)
        {
            _dialogContainer.Content = GetPromptView();
            IsCanceledOnTouchOutside = ViewModel!.Configuration.AllowCancel;
            // The view model awaits this after recording its result, so the dialog closes only
            // once the result has been set.
            ViewModel.Dismiss = async () =>
            {
                DialogNotifier.Complete();
            };
        }
    }

    public override async void RunPresentationAnimation()
    {
        base.RunPresentationAnimation();
        if (_promptView == null)
        {
            return;
        }

        // The card starts pushed down by its own height, then slides back up after a 100 ms pause.
        // For example, a card 300 high starts 300 units lower and rises to 0 over 250 ms.
        _promptView.TranslationY = _promptView.Height;
        await Task.Delay(100);
        await _promptView.TranslateTo(0, 0, 250, Easing.CubicOut);
    }

    public override async void RunDismissalAnimation()
    {
        base.RunDismissalAnimation();

        if (_promptView == null)
        {
            return;
        }


        // This mirrors the presentation, moving the card down by its height over 250 ms.
        await _promptView.TranslateTo(0, _promptView.Height, 250, Easing.CubicOut);
    }

    /// <summary>
    /// Builds the card as a four-row grid: a fixed 40-unit top row holding the close label at its
    /// top-end corner, then auto rows for the title, the scrolling message and the action buttons.
    /// The frame is bottom-aligned and has 40 units of bottom padding.
    /// </summary>
    public View GetPromptView()
    {
        return new Frame
        {
            HasShadow = false,
            Padding = 0,
            CornerRadius = 20f,
            IsClippedToBounds = false,
            BackgroundColor = Color.White,
            Content = new Grid
            {
                RowDefinitions = Rows.Define(40d, Auto, Auto, Auto),
                RowSpacing = 12d,
                Children =
                {
                    new Label
                    {
                        // The title is hidden when the configuration has no title; its row is
                        // auto-sized.
                        IsVisible = ViewModel?.Configuration?.Title != null,
                        FontFamily = "Semibold",
                        TextColor = Core.Style.Styles.Instance.AppColours.TextColour,
                        FontSize = 20d,
                        Text = ViewModel?.Configuration?.Title
                    }.Margins(left: 16, right: 16, top: 0, bottom: 4).Row(1),

                    new ScrollView
                    {
                        Orientation = ScrollOrientation.Vertical,
                        Content = new Label
                        {
                            
                            FormattedText = ViewModel.Configuration.Message.ToFormattedStringFromMarkdownString(16),
                        },
                    }.Margin(16, 0).Row(2),
                    
                    new StackLayout().Do(x =>
                    {
                        // One full-width button, 44 units high, is added for each configured
                        // action, in configuration order, and each is styled with that action's
                        // Style.
                        foreach (var anAction in ViewModel.Configuration.Actions)
                        {
                            // Cancel actions pass Unit.Default to CancelCommand; every other
                            // action passes itself, so SelectOption receives the chosen
                            // ActionSheetAction.
                            x.Children.Add(new Button
                            {
                                Text = anAction.Text,
                                Command = anAction.IsCancel ? ViewModel.CancelCommand : ViewModel.SelectActionCommand,

                                CommandParameter = anAction.IsCancel ? Unit.Default : anAction,
                            }.SetStyle(anAction.Style).Height(44).FillHorizontal().Margin(16, 0));

                        }
                    }).Margins(top: 8).Row(3),
                    

                    new Label
                    {
                        IsVisible = ViewModel?.Configuration?.AllowCancel ?? false,
                        Text = "\uF00D",
                        FontFamily = "fa6-regular",
                        FontSize = 18d,
                        TextColor = Core.Style.Styles.Instance.AppColours.GreyWeb,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        BackgroundColor = Color.Transparent,
                        TranslationX = -8, // for x pill padding offset
                        TranslationY = 8,// for x pill padding offset
                    }.Size(40).Top().End().WithNativeTouchEffect(command: ViewModel.CancelCommand)
                }
            }
        }.Margin(0, 0).Bottom().Assign(out _promptView).Paddings(bottom: 40);
    }
}
