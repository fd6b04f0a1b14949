/*
 * Refit contract for creating and deactivating an account: each method posts its request DTO as
 * the body and returns the response DTO.
 */
using BraraRen.DTO.Account;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// On the interface, so every method here sends an Authorization header with the Bearer scheme.
    /// </summary>
    [Headers("Authorization: Bearer")]
    public interface IAccountApi
    {
        /// <summary>
        /// No default for canceller, so callers must pass a token.
        /// </summary>
        [Post("/account/create-account")]
        Task<CreateAccountResponseDTO> CreateAccount(CreateAccountRequestDTO request, CancellationToken canceller);

        [Post("/deactivate-account")]
        Task<DeactivateAccountResponseDTO> DeactivateAccount(DeactivateAccountRequestDTO request, CancellationToken canceller = default);
    }
}
