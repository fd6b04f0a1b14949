/*
 * A mutable holder for a token set and its timing, stored in and read from secure storage by
 * AuthTokenManager.
 */
#nullable enable
using System;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager
{
    public class AuthToken
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public string TokenType { get; set; }

        public string IdToken { get; set; }

        public DateTimeOffset? AuthenticatedAt { get; set; }

        /// <summary>
        /// AuthTokenManager compares this with the clock, using a one-minute margin in HasAuthToken
        /// and a five-minute margin in GetAuthToken.
        /// </summary>
        public DateTimeOffset ExpiresAt { get; set; }

        /// <summary>
        /// The customer the token was issued for.
        /// </summary>
        public string Subject { get; set; }
    }
}
