/*
 * Declares token lookup, adding a token to a list, refreshing tokens and a synchronous check on a
 * raw token or URI.
 */
namespace BraraRen.Mobile.Core.Services.TokenLookup
{
	public interface ITokenLookupService
	{
		Task<LookupTokenResponseDTO> LookupToken(LookupTokenRequestDTO request, CancellationToken canceller = default);
		/// <summary>
		/// Try-pattern check that returns a bool and hands back a token through the out parameter.
		/// </summary>
		bool CouldBeValidEscript(string tokenOrUri, out string token);
		Task<AddTokenToListResponseDTO> AddTokenToList(AddTokenToListRequestDTO request, CancellationToken canceller = default);
		Task<RefreshTokensResponseDTO> RefreshTokens(RefreshTokensRequestDTO request, CancellationToken canceller = default);
	}
}
