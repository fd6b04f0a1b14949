/*
 * Signs the user in through the system web authenticator and tells the server about logouts. Login
 * generates key bytes through the key manager and base64-encodes them. It pairs them with a random
 * key id and opens the server's login page with both in the query. It then reads "key" and "sub"
 * from the callback properties. The result is returned as a LoginOutcome carrying AuthData, and
 * nothing is stored here. Both methods catch every exception. Login turns a failure into an
 * unsuccessful outcome and reports non-cancellation errors to Sentry and the log; Logout only
 * logs.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.KeyManager;
using Serilog;
using Sentry;
using Prism.Common;

using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

using Microsoft.Extensions.Configuration;

using OneOf;
using OneOf.Types;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient
{
    public class AuthClient : ServiceBase<AuthClient>, IAuthClient
    {
        private readonly Lazy<IWebAuthenticator> _webAuthenticatorFactory;

        private readonly IConfiguration _configuration;

        private readonly Lazy<MobileHttpClient> _mobileHttpClient;

        private readonly Lazy<IKeyManager> _keyManagerFactory;

        public AuthClient(Lazy<ILogger> loggerFactory, Lazy<IWebAuthenticator> webAuthenticatorFactory, IConfiguration configuration, Lazy<MobileHttpClient> mobileHttpClient, Lazy<IKeyManager> keyManagerFactory) : base(loggerFactory)
        {
            _webAuthenticatorFactory = webAuthenticatorFactory;
            _configuration = configuration;
            _mobileHttpClient = mobileHttpClient;
            _keyManagerFactory = keyManagerFactory;
        }

        public async Task Logout(CancellationToken canceller)
        {
            try
            {
                // Posts an empty JSON object, and the response is not read. Any exception,
                // including cancellation, is logged and swallowed, so callers continue their own
                // logout either way.
                var response = await _mobileHttpClient.Value.PostAsync(new Uri($"{_configuration["Api:Url"]}/idp/logout"), new StringContent("{}", Encoding.UTF8, "application/json"), canceller);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to register logout with server");
            }
        }

        public async Task<LoginOutcome> Login(CancellationToken canceller)
        {
            // Starts as a failure and is replaced only after every step below succeeds, so any
            // exception leaves Success false.
            var outcome = new LoginOutcome(false);
            try
            {
                // Generate a new key to use and initialise a login flow against the server.
                // We'll send the public key, generate a kid for it, and the private key will be passed back via the deeplink 
                var key = _keyManagerFactory.Value.Generate();
                // A null key is turned into an exception so that it takes the same failure path as
                // other errors.
                if (key == null)
                {
                    throw new Exception("Failed to generate key");
                }

                // Standard base64 is kept here for AuthData; only the copy in the query string is
                // made URL-safe.
                var publicKey = Convert.ToBase64String(key);
                // Format "N" gives 32 hex digits with no hyphens, so the id needs no escaping in
                // the URL.
                var kid = Guid.NewGuid()
                    .ToString("N");

                // Converts to base64url: '+' becomes '-', '/' becomes '_', and '=' padding is
                // dropped. For example, "ab+/==" is sent as "ab-_".
                var loginUrl = $"{_configuration["Api:Url"]}/idp/login-with-key?public_key_id={kid}&public_key={publicKey.Replace('+', '-').Replace('/', '_').Replace("=", "")}";

                var result = await _webAuthenticatorFactory.Value.AuthenticateAsync(new Xamarin.Essentials.WebAuthenticatorOptions
                {
                    CallbackUrl = new Uri("brararen://sign-in-callback"), 
                    Url = new Uri(loginUrl),
                    PrefersEphemeralWebBrowserSession = true
                });
                // Null when the callback has no "key" property; an empty value is turned into null
                // when AuthData is built.
                var token = result.Properties.GetValueOrDefault("key");

                var user = result.Properties.GetValueOrDefault("sub");

                // A missing subject fails the whole login even if a key came back.
                if (user == null)
                {
                    throw new Exception("No subject provided");
                }

                // The with expression creates a new record. SecretKey is set to an empty string,
                // and kid and the standard base64 string become KeyId and PublicKey.
                outcome = outcome with
                {
                    Success = true, 
                    Data = new AuthData(kid, publicKey, String.Empty, user, token?.Length == 0 ? null : token)
                };
            }
            catch (Exception e)
            {
                // Cancellation returns the failed outcome quietly, without a Sentry report or
                // error log.
                if (e is not OperationCanceledException)
                {
                    SentrySdk.CaptureException(e);
                    Logger.Error(e, "Failed to login");                    
                }
            }

            return outcome;
        }
    }
}
