namespace BraraRen.Mobile.Core.Services.Core.ExecuteAgainstViewModel;

using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;

/// <summary>
/// Describes a service which can execute an action against the currently visible stack on a given tab.
/// </summary>
public interface IExecuteAgainstTabViewModelService
{
    /// <summary>
    /// Executes an action against the top view model of the currently visible tab.
    /// </summary>
    /// <param name="description">The operation description, for error handling.</param>
    /// <param name="action">The action to be performed.</param>
    /// <typeparam name="TViewModel">The type of view model which the caller expects.</typeparam>
    /// <returns>A task to execute the operation.</returns>
    Task ExecuteAgainstViewModel<TViewModel>(
        string description,
        Func<TViewModel, Task> action)
        where TViewModel : ViewModelBase;
}
