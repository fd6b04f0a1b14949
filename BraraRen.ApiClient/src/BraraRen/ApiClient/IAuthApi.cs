/*
 * Refit client for key rotation and passkey calls under the /idp route prefix. Each method adds a
 * static Authorization header with the App scheme. None of the CancellationToken parameters has a
 * default, so callers must always pass one.
 */
using BraraRen.ApiClient.Base;
using BraraRen.DTO.Auth;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    public interface IAuthApi : IApi
    {
        [Headers("Authorization: App")]
        [Post("/idp/rotate-key")]
        Task<RotateKeyResponseDTO> RotateKey(RotateKeyRequestDTO request, CancellationToken canceller);

        [Headers("Authorization: App")]
        [Post("/idp/get-passkeys")]
        Task<GetPasskeysResponseDTO> GetPasskeys(GetPasskeysRequestDTO request, CancellationToken canceller);

        [Headers("Authorization: App")]
        [Post("/idp/verify-passkey")]
        Task<VerifyPasskeysResponseDTO> VerfiyPasskey(VerifyPasskeyRequestDTO request, CancellationToken canceller);
    }
}
