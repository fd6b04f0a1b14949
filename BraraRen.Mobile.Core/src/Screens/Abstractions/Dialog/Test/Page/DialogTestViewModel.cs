/*
 * Page view model that opens the test dialog through Prism's dialog service by its registered
 * name, with empty parameters.
 */
using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Abstractions.Dialog.Test.Dialog;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog.Test.Page;

public class DialogTestViewModel : ViewModelBase
{
    private readonly IDialogService _dialogService;

    public DialogTestViewModel(
        Lazy<ILogger> loggerFactory,
        Lazy<INavigationService> navigationServiceFactory,
        IDialogService dialogService
    ) : base(loggerFactory, navigationServiceFactory)
    {
        _dialogService = dialogService;
    }

    public async Task ShowDialog()
    {
        // Nothing here is awaited, so the returned task completes as soon as ShowDialog returns,
        // and the empty callback ignores how the dialog closed.
        _dialogService
            .ShowDialog(
                nameof(TestDialogContentView), 
                new DialogParameters(), 
                result => { });
    }
}
