/*
 * Runs an action against a view model of type TViewModel by finding the tab host page from the
 * application's main page, unwrapping a navigation page to its current page, and delegating to the
 * tab host's view model. If the page is not the tab host or has no view model, it logs a warning
 * and returns without running the action.
 */
using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Controls.NavigationPage;
using BraraRen.Mobile.Core.Screens;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Prism;
using Serilog;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.Core.ExecuteAgainstViewModel;

public class ExecuteAgainstViewModelService : ServiceBase<ExecuteAgainstViewModelService>,
    IExecuteAgainstTabViewModelService
{
    public ExecuteAgainstViewModelService(System.Lazy<ILogger> loggerFactory) : base(loggerFactory)
    {
    }

    public async Task ExecuteAgainstViewModel<TViewModel>(string description, Func<TViewModel, Task>? action)
        where TViewModel : ViewModelBase
    {
        var page = PrismApplicationBase.Current?.MainPage;

        // Unwraps only one level, and only for this navigation page type.
        if (page is BraraRenNavigationPage navPage)
        {
            page = navPage.CurrentPage;
        }

        // Also covers a null main page, since null matches neither pattern.
        if (page is not BraraRenTabHostPage tabHost || tabHost.ViewModel is not { } tabHostViewModel)
        {
            Logger.Warning("Current page is not the expected tab host page, can't execute action {Description} against {ViewModelType}", 
                description, typeof(TViewModel).Name);
            return;
        }

        await tabHostViewModel.ExecuteAgainstViewModel(description, action);
    }
}
