/*
 * Gives a view model a one-time result that callers await through Result or Completed.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ViewModel;

public class ViewModelForResult<T>(Lazy<ILogger> loggerFactory, Lazy<INavigationService> navigationServiceFactory) : ViewModelBase(loggerFactory, navigationServiceFactory), IViewModelForResult<T>
{
    /// <summary>
    /// Only the first SetResult or SetCancelled call counts; TrySetResult ignores later ones.
    /// </summary>
    private readonly TaskCompletionSource<T> _resultCompletionSource = new TaskCompletionSource<T>();

    public void SetResult(T ret)
    {
        _resultCompletionSource.TrySetResult(ret);
    }

    public void SetCancelled()
    {
        // Completes with default(T), not a cancelled task, so awaiters get no exception.
        _resultCompletionSource.TrySetResult(default(T));
    }

    public Task<T> Result => _resultCompletionSource.Task;

    public Task Completed => Result;
}
