/*
 * Refit client for looking up and refreshing tokens under /token-lookup, and for adding a token to
 * a list at a route outside that prefix.
 */
using BraraRen.DTO.TokenLookup;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.ApiClient
{
    /// <summary>
    /// Sent on all three calls; lookup and refresh also require an explicit CancellationToken.
    /// </summary>
    [Headers("Authorization: Bearer ")]
    public interface ITokenLookupApi
    {
        [Post("/token-lookup/lookup-token")]
        Task<LookupTokenResponseDTO> LookupToken(LookupTokenRequestDTO request, CancellationToken canceller);

        [Post("/token-lookup/refresh-tokens")]
        Task<RefreshTokensResponseDTO> RefreshTokens(RefreshTokensRequestDTO request, CancellationToken canceller);

        [Post("/add-token-to-list")]
        Task<AddTokenToListResponseDTO> AddTokenToList(AddTokenToListRequestDTO request, CancellationToken canceller = default);
    }
}
