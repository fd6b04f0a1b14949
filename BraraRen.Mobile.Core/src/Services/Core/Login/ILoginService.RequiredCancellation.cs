/*
 * Asynchronous login and logout contract. Both calls take a request object and a cancellation
 * token that has no default value.
 */
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Login.Models;

namespace BraraRen.Mobile.Core.Services.Core.Login
{
    public interface ILoginService
    {
        Task<LoginResponse> Login(LoginRequest request, CancellationToken cancellationToken);

       Task<LogOutResponse> LogOut(LogOutRequest request, CancellationToken cancellationToken);

    }
}
