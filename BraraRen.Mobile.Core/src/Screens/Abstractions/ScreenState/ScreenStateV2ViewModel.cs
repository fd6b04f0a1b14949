/*
 * Variant of the screen-state view model that reads the cache and starts a fetch each time the
 * page is navigated to, instead of during initialization.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using DynamicData;
using Prism.Navigation;
using ReactiveUI;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;

public abstract class ScreenStateV2ViewModel<T> : ScreenStateViewModel<T>
{
    public ScreenStateV2ViewModel(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory) : base(
        loggerFactory, navigationServiceFactory)
    {
    }

    // Don't load data here because we don't want it to be loaded twice,
    // instead do it in OnNavigatedTo();
    public override async Task InitializeAsync(INavigationParameters parameters)
    {
        // Skips ScreenStateViewModel's cache-then-fetch step and runs only the base view model
        // initialization.
        await CallBaseInitializeAsync(parameters);
    }

    public override async void OnNavigatedTo(INavigationParameters parameters)
    {
        base.OnNavigatedTo(parameters);

        try
        {
            Data = await GetFromCache();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to read cached data");
        }

        // The fetch starts even when the cache read failed, and it is not awaited, so
        // OnNavigatedTo returns while the fetch runs.
        FetchCommand.Execute().Subscribe();
    }
}
