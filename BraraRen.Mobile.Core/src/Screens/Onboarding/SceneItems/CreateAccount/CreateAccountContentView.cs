/*
 * Shows a spinner while the view model creates an account, then animates either to a success icon
 * or to an error message with a start-over button. Three subscriptions on the view model's Outcome
 * choose the path: Success runs TransitionToOutcome, Error runs ShowError, and a change back to
 * null fades the result away and brings the spinner back. Each animation sets its starting offsets
 * first, then fades the spinner out before fading the result in.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.ContentView;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Onboarding.SceneItems.CreateAccount;

public class CreateAccountContentView : BaseContentView<CreateAccountViewModel>
{
    /// <summary>
    /// Loader and OutcomeLabel both sit in row 0 of the outer grid, so the icon takes the spinner's
    /// place as one fades out and the other fades in.
    /// </summary>
    private ActivityIndicator Loader;
    private Label OutcomeLabel;
    /// <summary>
    /// Starts at opacity 0 until ShowError fades it in, and holds the error text and the button
    /// bound to StartOverCommand.
    /// </summary>
    private Grid ErrorStack;

    public CreateAccountContentView(CreateAccountViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        // Children without a Row call land in row 0, which is 50 units high; the error panel goes
        // in the 100-unit row 1.
        Content = new Grid
        {
            RowDefinitions = Rows.Define(
                50,
                100,
                Auto
            ),
            Children =
            {
                new ActivityIndicator
                {
                    IsRunning = true,
                    Color = Styles.AppColours.Accent,
                    Scale = 1.5
                }
                .Center()
                .Assign(out Loader),

                new Label
                {
                    FontFamily = "fa6-regular",
                    TextColor = Styles.AppColours.Accent,
                    Opacity = 0,
                    FontSize = 36
                }.Center().Assign(out OutcomeLabel),

                new Grid
                {
                    Opacity = 0,
                    Padding = 20,
                    
                    RowDefinitions = Rows.Define(
                        Auto,
                        Auto,
                        Auto),
                    Children =
                    {
                        new Label
                        {
                            Text = "An error occurred when creating your account.",
                            FontSize = 16,
                        }.TextCenter().Center().Row(0),

                        new BoxView()
                            .Height(20)
                            .Row(1),

                        new Button()
                        {
                            Text = "Start over",
                            Command = ViewModel.StartOverCommand
                        }
                        .SetStyle(SelrefenButtonStyle.Primary)
                        .FillExpandHorizontal()
                        .Row(2)
                    }
                }.Row(1).Assign(out ErrorStack),
            }
        }.Center();

        // WhenAnyValue emits the current value on subscribe, so Skip(1) drops it and only later
        // changes animate. ObserveOn moves each animation onto the synchronization context
        // captured when the view is built.
        this.WhenAnyValue(x => x.ViewModel.Outcome)
            .Skip(1)
            .Where(x => x?.Outcome == DTO.Account.CreateAccountOutcome.Success)
            .ObserveOn(SynchronizationContext.Current!)
            .Subscribe(_ => TransitionToOutcome());

        this.WhenAnyValue(x => x.ViewModel.Outcome)
            .Skip(1)
            .Where(x => x?.Outcome == DTO.Account.CreateAccountOutcome.Error)
            .ObserveOn(SynchronizationContext.Current!)
            .Subscribe(_ => ShowError());

        // Fires when Outcome changes from a result back to null, as CreateAccount does when it
        // starts. The property raises only on change, so a null that stays null triggers nothing.
        this.WhenAnyValue(x => x.ViewModel.Outcome)
            .Skip(1)
            .Where(x => x == null)
            .ObserveOn(SynchronizationContext.Current!)
            .Subscribe(async _ =>
            {
                // The result fades out over 333 ms before the spinner returns over 250 ms, so the
                // two never show at full opacity together.
                await Task.WhenAll(
                    OutcomeLabel.FadeTo(0, 333, Easing.CubicInOut),
                    OutcomeLabel.TranslateTo(0, 0, 333, Easing.CubicInOut),
                    ErrorStack.FadeTo(0, 333, Easing.CubicInOut),
                    ErrorStack.TranslateTo(0, 0, 333, Easing.CubicInOut)
                );

                await Task.WhenAll(
                    Loader.FadeTo(1, 250),
                    Loader.TranslateTo(0, 0, 250, Easing.CubicIn)
                );
            });
    }

    /// <summary>
    /// The icon is placed 25 units low while the spinner fades out and slides 25 down. The icon
    /// then fades in and rises to 0, taking about 583 ms in all.
    /// </summary>
    async Task TransitionToOutcome()
    {
        OutcomeLabel.Text = "circle-check";
        OutcomeLabel.TextColor = Styles.AppColours.Accent;
        OutcomeLabel.TranslationY = 25;

        await Task.WhenAll(
            Loader.FadeTo(0, 250),
            Loader.TranslateTo(0, 25, 250, Easing.CubicIn)
        );

        await Task.WhenAll(
            OutcomeLabel.FadeTo(1, 333, Easing.CubicInOut),
            OutcomeLabel.TranslateTo(0, 0, 333, Easing.CubicInOut)
        );
    }

    /// <summary>
    /// Follows the same sequence as TransitionToOutcome but with a red icon. The error panel starts
    /// 50 units low and rises with the icon.
    /// </summary>
    async Task ShowError()
    {
        OutcomeLabel.Text = "circle-x";
        OutcomeLabel.TextColor = Styles.AppColours.SELREFENRed;
        OutcomeLabel.TranslationY = 25;
        ErrorStack.TranslationY = 50;

        await Task.WhenAll(
            Loader.FadeTo(0, 250),
            Loader.TranslateTo(0, 25, 250, Easing.CubicIn)
        );

        await Task.WhenAll(
            OutcomeLabel.FadeTo(1, 333, Easing.CubicInOut),
            OutcomeLabel.TranslateTo(0, 0, 333, Easing.CubicInOut),
            ErrorStack.FadeTo(1, 333, Easing.CubicInOut),
            ErrorStack.TranslateTo(0, 0, 333, Easing.CubicInOut)
        );
    }
}
