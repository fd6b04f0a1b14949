namespace DebugActions.ApiClient
{
    /// <summary>
    /// The debug actions API as the app registers it for the signed-in customer: the calls of
    /// IDebugActionsApi under a type of its own. It adds no header: Refit reads headers from the
    /// interface that declares a call, which is IDebugActionsApi.
    /// </summary>
    public interface IAuthenticatedDebugActionsApi : IDebugActionsApi
    {
    }
}
