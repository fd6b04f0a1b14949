namespace BraraRen.Mobile.Core.Screens.Ndss;

using System;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Dialog.Dialogs.Ndss;

/// <summary>
/// Describes a view model that can invoke the ndss number dialog.
/// </summary>
public interface IInvokeNdssNumberDialog
{
    /// <summary>
    /// Gets a factory for generating the ndss number dialog's view model.
    /// </summary>
    /// <value>The ndss number dialog's view model factory.</value>
    Func<NdssDialogConfiguration, NdssDialogViewModel>? ViewModelFactory { get; }

    /// <summary>
    /// Gets the dialog service.
    /// </summary>
    /// <value>The dialog service.</value>
    IMobileDialogService? DialogService { get; }
}
