/*
 * Builds the unlock screen and swaps its content between a PIN pad and biometric retry buttons as
 * the view model's state changes. The constructor installs the PIN layout, then SetBindings
 * subscribes to the view model: UseBiometric picks which layout is shown and fades it in, and
 * Authenticated turning true fades the page out before handing control to Continue. Both layouts
 * start at opacity zero, so nothing appears until a subscription fades the current Content in. In
 * the ChangePin context the back button becomes a close button wired to PopCommand.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ImTools;
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Abstractions.Page;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace  BraraRen.Mobile.Core.Screens.PIN;

public class EnterPinPage : SelrefenFramePage<EnterPinViewModel>
{
    /// <summary>
    /// Reassigned by every SetPinContent call, so it refers to the PinEntry in the most recently
    /// built PIN layout.
    /// </summary>
    public PinEntry PinEntryView;

    public EnterPinPage(EnterPinViewModel viewModel, IStyles styles) : base(viewModel, styles)
    {
        this.HeaderTitle = "Unlock braraRen";
        this.HeaderSubtitle = "Please authenticate to continue";
        
        // WhenAnyValue emits the current UseBiometric value as soon as SetBindings subscribes, so
        // this initial layout is immediately replaced or faded in by that subscription.
        SetPinContent();

        SetBindings();
    }

    private void SetBindings()
    {
        ViewModel.WhenAnyValue(x => x.Authenticated)
            .Where(x => x)
            .ObserveOn(MainThread)
            .Subscribe(async _ =>
            {
                // The fade completes before Continue is awaited, so navigation starts only once
                // the page content is hidden.
                await OuterContent.FadeTo(0, 200);

                await ViewModel.Continue(true);
            });

        ViewModel.WhenAnyValue(x => x.UseBiometric)
            .ObserveOn(MainThread)
            .Subscribe(async bio =>
            {
                if (bio)
                {
                    SetBioContent();

                    // Keeps the retry buttons hidden for two seconds; they fade in only if, after
                    // the delay, biometric is still selected and authentication has not succeeded,
                    // so a quick success or a switch to PIN leaves them invisible.
                    await Task.Delay(2000);

                    // re-evaluate after delay
                    if (ViewModel is {UseBiometric: true, Authenticated: false})
                    {
                        await Content.FadeTo(1, 100);
                    }
                }
                else
                {
                    SetPinContent();
                    
                    await Content.FadeTo(1, 250);
                    // Uses the PinEntry just created by SetPinContent, so focus lands on the
                    // visible pad rather than on one from an earlier layout.
                    PinEntryView.FirstEntry.Focus();
                }
            });
        
        // change pin context has a close back button
        this.WhenAnyValue(x => x.ViewModel.Context)
            .Where(x => x == EnterPinContext.ChangePin)
            .Subscribe(_ =>
            {
                this.BackButtonView.Opacity = 1;
                this.BackButtonView.SetGlyph("close");
                this.BackButtonView.SetTextColour(Styles.AppColours.Primary);
                this.BackButtonView.Command = ViewModel.PopCommand;
            })
            .DisposeWith(Disposables);
    }

    private void SetPinContent()
    {
        var grid = new Grid
        {
            Opacity = 0,
            RowDefinitions = Rows.Define(
                Auto,
                Auto,
                Auto
            ),
            Children =
            {
                new PinEntry(ViewModel.ValidatePin)
                    .Assign(out PinEntryView)
                    .Bind(PinEntry.PINProperty, nameof(ViewModel.PIN)),
                new BoxView().Height(20).Row(1),
                new Button { Padding = new Thickness(30, 10), Text = "Forgot PIN", Command = ViewModel.ForgotPinCommand }.SetStyle(SelrefenButtonStyle.Secondary).Center().Row(2),
            }
        };

        this.Content = grid;
    }

    private void SetBioContent()
    {
        var grid = new Grid
        {
            Opacity = 0,
            RowDefinitions = Rows.Define(
                Auto,
                Auto
            ),
            Children =
            {
                new Button { Padding = new Thickness(30, 10), Text = "Retry Face or Touch ID", Command = ViewModel.UseBioCommand }.SetStyle(SelrefenButtonStyle.Secondary).Center().Row(0),
                new Button { Padding = new Thickness(30, 10), Text = "Use PIN", Command = ViewModel.UsePinCommand }.SetStyle(SelrefenButtonStyle.Secondary).Center().Row(1),
            },
            RowSpacing = 20
        };

        this.Content = grid.Paddings(0, 0, 0, 40).Bottom();
    }
}
