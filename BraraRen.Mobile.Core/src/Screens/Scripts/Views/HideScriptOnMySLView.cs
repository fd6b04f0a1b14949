/*
 * Builds a tappable row with a title, a subtitle and a switch showing whether the bound
 * prescription is hidden. The whole grid carries the tap gesture that runs ToggleAslHiddenCommand.
 * The switch itself ignores input and only mirrors IsAslHidden one way. While the command
 * executes, an activity indicator replaces the switch in the same column. That swap is driven
 * twice: by a binding on the indicator and by a subscription that sets both controls' visibility.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using BraraRen.Mobile.Core.Helper;
using BraraRen.Mobile.Core.Localisation;
using BraraRen.Mobile.Core.Screens.Scripts.Models;
using BraraRen.Mobile.Core.Style;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.Markup.GridRowsColumns;

namespace BraraRen.Mobile.Core.Screens.Scripts.Views;

public class HideScriptOnMySLView : ReactiveContentView<PrescriptionWrapper>
{
    /// <summary>
    /// Both fields are filled by Assign while Content is built in the constructor, so they are set
    /// before the subscription below reads them.
    /// </summary>
    private Switch? Switch;
    private ActivityIndicator? ActivityIndicator;

    public HideScriptOnMySLView()
    {
        Content = new Grid()
            .ColumnDefinitions(Columns.Define(GridLength.Star, GridLength.Auto))
            .Children(
                new StackLayout()
                    {
                        Spacing = 0,
                    }
                    .Children(
                        new Label
                            {
                                Text = LocalisationHelper.Get(LocalisationResources.HideScriptOnMySL),
                            }
                            .Font("Semibold", size: 16d),
                        new Label
                            {
                                Text = LocalisationHelper.Get(LocalisationResources.HideScriptOnMySLSub),
                                TextColor = NewColours.Slate,
                            }
                            .Font("Regular", size: 12d)
                    )
                    .Fill()
                    .Column(0),
                new ActivityIndicator
                    {
                        IsRunning = true,
                        IsVisible = false,
                    }
                    .CenterVertical()
                    .Column(1)
                    .Assign(out ActivityIndicator)
                    .Bind(VisualElement.IsVisibleProperty,
                        nameof(ViewModel.ToggleAslHiddenCommand) + "." + nameof(ViewModel.ToggleAslHiddenCommand.IsExecuting)),
                new Switch()
                    {
                        InputTransparent = true,
                    }
                    .CenterVertical()
                    .Column(1)
                    .Assign(out Switch)
                    .Bind(nameof(ViewModel.IsAslHidden), mode: BindingMode.OneWay)
            )
            .BindTapGesture(nameof(ViewModel.ToggleAslHiddenCommand));

        // WhenAnyObservable re-subscribes to the new command's IsExecuting whenever ViewModel
        // changes. ObserveOn uses the constructing thread's SynchronizationContext, so this view
        // must be created on a thread that has one. Updates then run on that context. When
        // IsExecuting is true, the switch is hidden and the spinner shown; false reverses it.
        this.WhenAnyObservable(x => x.ViewModel.ToggleAslHiddenCommand.IsExecuting).ObserveOn(SynchronizationContext.Current!)
            .Subscribe(x =>
            {
                Switch!.IsVisible = !x;
                ActivityIndicator!.IsVisible = x;
            });
    }
}
