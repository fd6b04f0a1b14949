/*
 * Base view model that shows cached data first and then fetches fresh data, exposing State, Data
 * and FetchError for a ScreenStateManager to render. FetchCommand moves State to Fetching, then to
 * Success with the new Data, or to Error with the caught exception. Subclasses supply GetFromCache
 * and Fetch.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Prism.Ioc;
using Prism.Navigation;
using ReactiveUI;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;

public abstract class ScreenStateViewModel<T> : ViewModelBase, IScreenStateViewModel<T>
{
    private ScreenState _state;
    private Exception _fetchError;

    private T _data;

    public ScreenState State
    {
        get => _state;
        set => RaiseAndSetIfChanged(ref _state, value);
    }

    public Exception FetchError
    {
        get => _fetchError;
        set => RaiseAndSetIfChanged(ref _fetchError, value);
    }

    public T Data
    {
        get => _data;
        set => RaiseAndSetIfChanged(ref _data, value);
    }

    /// <summary>
    /// When true and the cache yields null, initialization waits for the fetch to finish; otherwise
    /// the fetch runs in the background.
    /// </summary>
    public virtual bool WaitForFetchIfNoCache => true;

    public ReactiveCommand<Unit, Unit> GetFromCacheCommand { get; set; }
    public ReactiveCommand<Unit, Unit> FetchCommand { get; set; }

    protected abstract Task<T> GetFromCache();

    protected abstract Task<T> Fetch(CancellationToken arg);

    public ScreenStateViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory) :
        base(loggerFactory, navigationServiceFactory)
    {
        GetFromCacheCommand = CreateCommand(_ => GetFromCache());
        FetchCommand = CreateCommand(async ct =>
        {
            State = ScreenState.Fetching;

            try
            {
                Data = await Fetch(ct);
                State = ScreenState.Success;
            }
            catch (Exception ex)
            {
                // FetchError is not cleared by a later success, so it holds the most recent
                // failure.
                FetchError = ex;
                State = ScreenState.Error;
            }
        });
    }

    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        await CallBaseInitializeAsync(parameters);

        Data = await GetFromCache();

        // Example: an empty cache with the default true awaits the fetch, while a cached value is
        // shown at once and the fetch refreshes it. For a value-type T, Data is never null, so the
        // fetch is never awaited.
        if (Data is null && WaitForFetchIfNoCache)
            await FetchCommand.Execute().ToTask();
        else
            FetchCommand.Execute().Subscribe();
    }

    /// <summary>
    /// Lets a subclass run ViewModelBase's initialization without this class's cache and fetch
    /// steps.
    /// </summary>
    public async Task CallBaseInitializeAsync(INavigationParameters parameters)
    {
        await base.InitializeAsync(parameters);
    }
}
