/*
 * Contract for an asynchronous step that clears cookies and similar authentication leftovers.
 */
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthenticationRemnantsClearer
{
    public interface IAuthenticationRemnantsClearer
    {
        Task ClearCookiesEtc();
    }
}
