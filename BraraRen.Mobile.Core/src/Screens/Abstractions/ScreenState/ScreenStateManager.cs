/*
 * Drives a screen's loading, error and main views from a view model's State and Data. The
 * constructor subscribes to both streams. State changes are throttled, moved to the captured
 * synchronization context and handed to OnState, which fades views out and then in. Data changes
 * go to the view's OnData. Both subscriptions end when the supplied CompositeDisposable is
 * disposed.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using ReactiveUI;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;

public class ScreenStateManager<TData>
{
    private IScreenStateView<TData> _view;

    public IScreenStateView<TData> View
    {
        get => _view;
        set => _view = value;
    }
        
    public bool AlwaysShowMainContent { get; set; } = true;

    public IScreenStateViewModel<TData> ViewModel { get; set; }

    public ScreenStateManager(IScreenStateView<TData> view, IScreenStateViewModel<TData> viewModel, CompositeDisposable disposables)
    {
        View = view;
        ViewModel = viewModel;

        // Fetching is throttled with zero delay and every other state with 200 ms;
        // SynchronizationContext.Current is read while the constructor runs, so callbacks go to
        // the context of the thread that built the manager.
        ViewModel.WhenAnyValue(x => x.State)
            .ThrottleToUI(x => x == ScreenState.Fetching
                ? TimeSpan.Zero
                : TimeSpan.FromMilliseconds(200))
            .ObserveOn(SynchronizationContext.Current)
            .SelectInTurn(OnState, SynchronizationContext.Current)
            .Subscribe()
            .DisposeWith(disposables);

        ViewModel.WhenAnyValue(x => x.Data)
            .ObserveOn(SynchronizationContext.Current)
            .Subscribe(x =>
            {
                try
                {
                    // Uses the constructor's view argument rather than the View property, so
                    // assigning View later does not redirect data; the returned task is not
                    // awaited, so only exceptions thrown before its first await reach this catch.
                    view.OnData(x);
                }
                catch (Exception ex)
                {
                    Debugger.Break();
                }
            })
            .DisposeWith(disposables);
    }

    /// <summary>
    /// Example: Fetching with AlwaysShowMainContent true fades in the loading and main views and
    /// fades out the error view; Error fades in only the error view; Success with
    /// AlwaysShowMainContent false fades in only the main view. The sets drop duplicates.
    /// </summary>
    private async Task<Unit> OnState(ScreenState state)
    {
#pragma warning disable CE0013
        var toFadeOut = new HashSet<View>();
        var fadeIns = new HashSet<View>();

        if (state is ScreenState.Fetching or ScreenState.Unknown)
            fadeIns.Add(View.LoadingContent);

        if (AlwaysShowMainContent && state != ScreenState.Error && View.MainContent is not null)
            if (!fadeIns.Contains(View.MainContent))
                fadeIns.Add(View.MainContent);

        if (state == ScreenState.Error)
            fadeIns.Add(View.ErrorContent);

        if (state == ScreenState.Success)
            fadeIns.Add(View.MainContent);

#pragma warning restore CE0013

        foreach (var x in new[] { View.LoadingContent, View.ErrorContent, View.MainContent })
            if (!fadeIns.Contains(x))
                toFadeOut.Add(x);

        // Optional views may be null; removing them keeps FadeTo from being called on null.
        toFadeOut.RemoveWhere(x => x == null);
        fadeIns.RemoveWhere(x => x == null);

        // Fade-outs finish before any fade-in starts, and each fade takes 150 ms.
        await Task.WhenAll(toFadeOut.Select(x => x.FadeTo(0, 150)));
        await Task.WhenAll(fadeIns.Select(x => x.FadeTo(1, 150)));

        // The indicator always stays visible, and only its IsRunning flag shows whether it was
        // faded in.
        if (View.LoadingContent is not null)
        {
            View.LoadingContent.IsVisible = true;
            View.LoadingContent.IsRunning = fadeIns.Contains(View.LoadingContent);
        }

        return Unit.Default;
    }
}
