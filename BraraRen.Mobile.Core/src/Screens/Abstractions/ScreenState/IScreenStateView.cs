/*
 * Views a screen switches between for its loading, error and main states, plus a hook for new
 * data.
 */
#nullable enable
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.ScreenState;

public interface IScreenStateView<T>
{
    View MainContent { get; }
    View? ErrorContent { get; }
    ActivityIndicator? LoadingContent { get; }

    Task OnData(T data) => Task.CompletedTask;
}
