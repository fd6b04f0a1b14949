/*
 * Validates token input and passes token lookup, add and refresh requests to the token lookup API.
 * Add is the one call with a side effect in this app: after the server accepts a token, the
 * customer prescription list is fetched again so the script list service has current data.
 * CouldBeValidEscript works offline. It checks the input against a lazily compiled regex and
 * returns the bare token, whether the input was a token alone or a URL ending in one. The API,
 * cache and script list dependencies are lazy, so each one is resolved only when its property is
 * first read.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.DTO.Prescription;
using BraraRen.DTO.TokenLookup;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.ScriptGroups;
using Serilog;

namespace BraraRen.Mobile.Core.Services.TokenLookup;

public class TokenLookupService : ServiceBase<TokenLookupService>, ITokenLookupService {
    public Regex TokenOrUriRegex => _tokenOrUriRegexFactory.Value;
    private readonly Lazy<ICache> _cacheFactory;
    private readonly Lazy<IRefitApiFactory<ITokenLookupApi>> _tokenLookupApiFactory;
    private readonly Lazy<IScriptListService> _scriptListServiceFactory;
    private readonly Lazy<Regex> _tokenOrUriRegexFactory = new Lazy<Regex>(() => new Regex("^(https:\\/\\/.*\\/)?(?<token>[a-zA-Z0-9]{14,20}(-[0-9]{1,3})?)$", RegexOptions.Compiled));
    public ICache Cache => _cacheFactory.Value;
    public ITokenLookupApi TokenLookupApi => _tokenLookupApiFactory.Value.Api;
    public IScriptListService ScriptListService => _scriptListServiceFactory.Value;

    public TokenLookupService(
        Lazy<ILogger> loggerFactory,
        Lazy<ICache> cacheFactory,
        Lazy<IRefitApiFactory<ITokenLookupApi>> tokenLookupApiFactory,
        Lazy<IScriptListService> scriptListServiceFactory
    ) : base(loggerFactory) {
        _cacheFactory = cacheFactory;
        _tokenLookupApiFactory = tokenLookupApiFactory;
        _scriptListServiceFactory = scriptListServiceFactory;
    }

    public Task<LookupTokenResponseDTO> LookupToken(LookupTokenRequestDTO request, CancellationToken canceller = default) =>
        TokenLookupApi.LookupToken(request, canceller);

    /// <summary>
    /// The add request is awaited before the prescription refetch starts. If the refetch throws,
    /// the caller gets that exception and not the add result, even though the add has already gone
    /// through.
    /// </summary>
    public async Task<AddTokenToListResponseDTO> AddTokenToList(AddTokenToListRequestDTO request, CancellationToken canceller = default) {
        var result = await TokenLookupApi.AddTokenToList(request, canceller);
        // Refetching customer prescriptions lets the script list service pick up the token that
        // was just added.
        await ScriptListService.FetchCustomerPrescriptions(new GetCustomerPrescriptionsRequestDTO(), canceller);
        return result;
    }

    public Task<RefreshTokensResponseDTO> RefreshTokens(RefreshTokensRequestDTO request, CancellationToken canceller = default) =>
        TokenLookupApi.RefreshTokens(request, canceller);

    /// <summary>
    /// Checks only the shape of the input, not whether the token exists on the server. On false,
    /// token is left null.
    /// </summary>
    public bool CouldBeValidEscript(string tokenOrUri, out string? token) {
        token = null;
        if (string.IsNullOrWhiteSpace(tokenOrUri))
            return false;
        var match = TokenOrUriRegex.Match(tokenOrUri);

        if (!match.Success)
            return false;

        // A successful match always includes the named group, so on true this is the token part
        // without any URL prefix.
        token = match.Groups["token"]?.Value;
        return true;
    }
}
