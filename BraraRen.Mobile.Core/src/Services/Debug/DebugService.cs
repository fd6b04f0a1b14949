/*
 * Asks the debug API to create a test user and hands its response back to the caller. The API
 * client comes from a lazy Refit factory, so it is only built when GenerateTestUser is first
 * called.
 */
using BraraRen.ApiClient;
using BraraRen.DTO.Debug;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Cache;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Debug
{
    public class DebugService : ServiceBase<DebugService>,
                                          IDebugService
    {
        public DebugService(System.Lazy<ILogger> loggerFactory, 
                            System.Lazy<ICache> cacheFactory,
                            System.Lazy<IRefitApiFactory<IDebugApi>> debugApiFactory) : base(loggerFactory)
        {
            _cacheFactory = cacheFactory;
            _debugApiFactory = debugApiFactory;
        }
        
        public ICache Cache => _cacheFactory.Value;
        public IDebugApi DebugApi => _debugApiFactory.Value.Api;

        private readonly System.Lazy<ICache> _cacheFactory;
        private readonly System.Lazy<IRefitApiFactory<IDebugApi>> _debugApiFactory;

        /// <summary>
        /// The token defaults to none, so callers may leave it out, and the request then cannot be
        /// cancelled.
        /// </summary>
        public async Task<GenerateTestUserResponseDTO> GenerateTestUser(GenerateTestUserRequestDTO request,
             CancellationToken canceller = default)
        {
            // Awaited here, so an API failure is thrown from this method before any result is
            // returned.
            var result = await DebugApi.GenerateTestUser(request, canceller);

            var accessToken = result.AccessToken;

            var accessTokenMaxExpiry = DateTimeOffset.Now.AddHours(1);

            var authToken = new Core.Authentication.AuthTokenManager.AuthToken
            {
                AccessToken = accessToken,
                ExpiresAt = accessTokenMaxExpiry
            };
            // The API response is returned as it was received.
            return result;
        }
    }
}
