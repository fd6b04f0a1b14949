using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.DeepLink;

/// <summary>
/// Indicates that a view can be stashing a redeemable go-code (e.g. the PIN OrderPage can still be on the backstack)
/// </summary>
public interface IRequireGoCodeToBeStashed
{
    /// <summary>
    /// Whether should be stashing the go-code for later.
    /// </summary>
    /// <returns>true if should stash value</returns>
    bool ShouldStashGoCode() => true;

    /// <summary>
    /// Called after the go-code has been stashed. It is expected you refresh the page when this method is called.
    /// </summary>
    Task OnGoCodeStashed(string code) => Task.CompletedTask;
}
