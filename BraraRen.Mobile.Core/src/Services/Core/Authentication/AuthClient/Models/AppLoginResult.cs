/*
 * Holds the outcome of an app login: either an error message, or the tokens and timing copied from
 * an OIDC client LoginResult together with the raw token response. FromLoginResult maps the OIDC
 * result field by field, and IsError is derived solely from Error.
 */
using BraraRen.ApiClient;
using BraraRen.Mobile.Core.Services.Core.DeviceDetails;
using BraraRen.Mobile.Core.Services.Core.SessionId;
using BraraRen.DTO.User;
using IdentityModel.OidcClient;
using Serilog;
using System;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient.Models
{
    public class AppLoginResult
    {
        public AppLoginResult()
        {
        }

        public AppLoginResult(string error)
        {
            Error = error;
        }

        /// <summary>
        /// A null or whitespace-only Error counts as success. Both the default constructor and a
        /// copy of a successful LoginResult therefore report no error.
        /// </summary>
        public bool IsError => !string.IsNullOrWhiteSpace(Error);

        /// <summary>
        ///   access token
        /// </summary>
        public virtual string AccessToken { get; set; }

        /// <summary>
        ///   identity token
        /// </summary>
        public virtual string IdentityToken { get; set; }

        /// <summary>
        ///   refresh token
        /// </summary>
        public virtual string RefreshToken { get; set; }

        /// <summary>
        /// Expiration of the access token
        /// </summary>
        public virtual DateTimeOffset AccessTokenExpiration { get; set; }

        /// <summary>
        ///   authentication time
        /// </summary>
        public virtual DateTimeOffset? AuthenticationTime { get; set; }

        public IdentityModel.Client.TokenResponse TokenResponse { get; set; }

        /// <summary>
        ///   error
        /// </summary>
        public string Error { get; set; }

        public static AppLoginResult FromLoginResult(LoginResult r)
        {
            // Error is copied alongside the tokens. A failed LoginResult thus yields a result
            // whose IsError is true, while its token fields hold whatever the source held.
            return new AppLoginResult
            {
                Error = r.Error,
                TokenResponse = r.TokenResponse,
                AuthenticationTime = r.AuthenticationTime,
                AccessToken = r.AccessToken,
                IdentityToken = r.IdentityToken,
                RefreshToken = r.RefreshToken,
                AccessTokenExpiration = r.AccessTokenExpiration,
            };
        }
    }
}
