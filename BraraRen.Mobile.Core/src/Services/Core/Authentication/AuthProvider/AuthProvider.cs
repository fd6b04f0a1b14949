/*
 * Performs a login through the auth client and turns the result into an AuthenticationResult,
 * reading the subject claim from the access token when one is present. On failure only IsError and
 * Error are set. On success the tokens and the raw login result are kept, so ToAuthToken can build
 * a stored token later. Logout is passed straight to the auth client.
 */
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient.Models;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager;
using IdentityModel.OidcClient;
using Serilog;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthProvider
{
    public class AuthenticationResult
    {
        public AuthenticationResult()
        {
        }

        public AuthenticationResult(bool isError, string error)
        {
            IsError = isError;
            Error = error;
        }

        public string Subject { get; set; }

        public string IdToken { get; set; }

        public string AccessToken { get; set; }

        /// <summary>
        /// IsError and Error have no setters, so they can only be filled through the two-argument
        /// constructor.
        /// </summary>
        public bool IsError { get; }

        public string Error { get; }

        public AppLoginResult RawResult { get; set; }

        /// <summary>
        /// Reads RawResult without a null check, so call it only on a result built from a
        /// successful login. An error result leaves RawResult null.
        /// </summary>
        public AuthToken ToAuthToken()
        {
            return new AuthToken()
            {
                Subject = Subject,
                AccessToken = AccessToken,
                IdToken = IdToken,
                AuthenticatedAt = RawResult.AuthenticationTime,
                ExpiresAt = RawResult.AccessTokenExpiration,
                RefreshToken = RawResult.RefreshToken,
                TokenType = RawResult.TokenResponse?.TokenType,
            };
        }
    }

    public class AuthProvider : ServiceBase<AuthProvider>, IAuthProvider
    {
        private readonly IAuthClient _authClient;
        private readonly Lazy<IAuthTokenManager> _authTokenManagerFactory;
        protected IAuthTokenManager AuthTokenManager => _authTokenManagerFactory.Value;

        public AuthProvider(Lazy<ILogger> loggerFactory,
            IAuthClient authClient,
            Lazy<IAuthTokenManager> authTokenManagerFactory
        ) : base(loggerFactory)
        {
            _authClient = authClient;
            _authTokenManagerFactory = authTokenManagerFactory;
        }

        public async Task<AuthenticationResult> Login(LoginConfig config, CancellationToken canceller = default(CancellationToken))
        {
            var result = await _authClient.LoginAsync(config, canceller);

            var authenticationResult = result.IsError
                ? new AuthenticationResult(result.IsError, result.Error)
                : new AuthenticationResult
                {
                    AccessToken = result.AccessToken,
                    IdToken = result.IdentityToken,
                    RawResult = result
                };

            // On the error path AccessToken is null, so the subject is extracted only for
            // successful logins.
            if (authenticationResult.AccessToken is {} accessToken)
            {
                // ReadJwtToken only parses the token to read its claims. It throws if the access
                // token is not a well-formed JWT, and that exception escapes Login.
                var payload = new JwtSecurityTokenHandler().ReadJwtToken(accessToken);
                authenticationResult.Subject = payload.Subject;
            }

            return authenticationResult;
        }

        public Task Logout(CancellationToken canceller = default(CancellationToken))
        {
            return _authClient.Logout(canceller);
        }
    }
}
