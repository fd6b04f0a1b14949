using Refit;

namespace BraraRen.ApiClient.Base
{
    /// <summary>
    /// Base of the API interfaces whose every call is sent as the signed-in customer: Refit applies
    /// this interface's header to the calls of the interfaces derived from it.
    /// </summary>
    [Headers(AuthenticationHeader)]
    public interface IAuthenticatedApi : IApi
    {
    }
}
