using System;
using System.Formats.Asn1;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.KeyManager;
using Microsoft.IdentityModel.Tokens;

namespace BraraRen.Mobile.Core.Api.Support
{
    /// <summary>
    /// Sends the app's requests through the platform's HttpMessageHandler and signs them as the
    /// signed-in customer. A call that should be signed names an Authorization scheme without a value
    /// (Refit's [Headers("Authorization: Bearer")] of IAuthenticatedApi, or "Authorization: App");
    /// this handler puts the value in, or drops the header when nobody is signed in. Calls that name
    /// no Authorization header go out without one.
    /// <para>
    /// The value is a JWT that the device signs with its key (KeyManager, ES256), naming the key
    /// (kid, the key id registered at sign-in or key rotation) and the customer (sub), valid for five
    /// minutes. The "App" scheme sends the token the sign-in callback gave instead, while the sign-in
    /// data still holds one: key rotation runs then, and it swaps the device key between its two calls.
    /// </para>
    /// </summary>
    public class MobileHttpClientHandler : DelegatingHandler
    {
        private const string AppScheme = "App";
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromMinutes(5);

        private readonly Lazy<IAuthTokenManager> _authTokenManagerFactory;
        private readonly Lazy<IKeyManager> _keyManagerFactory;

        public MobileHttpClientHandler(HttpMessageHandler innerHandler, Lazy<IAuthTokenManager> authTokenManagerFactory, Lazy<IKeyManager> keyManagerFactory)
            : base(innerHandler)
        {
            _authTokenManagerFactory = authTokenManagerFactory;
            _keyManagerFactory = keyManagerFactory;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.Headers.Authorization is { } authorization && string.IsNullOrEmpty(authorization.Parameter))
            {
                var token = await GetToken(authorization.Scheme, cancellationToken);
                request.Headers.Authorization = token is null ? null : new AuthenticationHeaderValue(authorization.Scheme, token);
            }

            return await base.SendAsync(request, cancellationToken);
        }

        private async Task<string> GetToken(string scheme, CancellationToken cancellationToken)
        {
            var authData = await _authTokenManagerFactory.Value.GetAuthData(cancellationToken);
            if (authData is null)
            {
                return null;
            }

            if (string.Equals(scheme, AppScheme, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(authData.Token))
            {
                return authData.Token;
            }

            return SignedToken(authData) ?? authData.Token;
        }

        private string SignedToken(AuthData authData)
        {
            var now = DateTimeOffset.UtcNow;
            var header = Base64UrlEncoder.Encode(JsonSerializer.SerializeToUtf8Bytes(new { alg = "ES256", typ = "JWT", kid = authData.KeyId }));
            var payload = Base64UrlEncoder.Encode(JsonSerializer.SerializeToUtf8Bytes(new
            {
                sub = authData.UserId,
                iat = now.ToUnixTimeSeconds(),
                exp = now.Add(TokenLifetime).ToUnixTimeSeconds()
            }));
            var signingInput = $"{header}.{payload}";

            var signature = _keyManagerFactory.Value.Sign(Encoding.ASCII.GetBytes(signingInput));
            return signature is null ? null : $"{signingInput}.{Base64UrlEncoder.Encode(ToIeeeP1363(signature))}";
        }

        /// <summary>
        /// The key store signs in DER (a sequence of the integers r and s); a JWT carries r and s as
        /// two 32-byte big-endian numbers. A signature already 64 bytes long is taken as that form.
        /// </summary>
        private static byte[] ToIeeeP1363(byte[] signature)
        {
            if (signature.Length == 64)
            {
                return signature;
            }

            var sequence = new AsnReader(signature, AsnEncodingRules.DER).ReadSequence();
            var result = new byte[64];
            CopyUnsigned(sequence.ReadIntegerBytes().Span, result.AsSpan(0, 32));
            CopyUnsigned(sequence.ReadIntegerBytes().Span, result.AsSpan(32, 32));
            return result;
        }

        private static void CopyUnsigned(ReadOnlySpan<byte> integer, Span<byte> destination)
        {
            integer = integer.TrimStart((byte)0);
            integer.CopyTo(destination[(destination.Length - integer.Length)..]);
        }
    }

    /// <summary>
    /// The handler of the identity API's client: signs its calls as MobileHttpClientHandler does.
    /// </summary>
    public class IdentityHttpClientHandler : MobileHttpClientHandler
    {
        public IdentityHttpClientHandler(HttpMessageHandler innerHandler, Lazy<IAuthTokenManager> authTokenManagerFactory, Lazy<IKeyManager> keyManagerFactory)
            : base(innerHandler, authTokenManagerFactory, keyManagerFactory)
        {
        }
    }
}
