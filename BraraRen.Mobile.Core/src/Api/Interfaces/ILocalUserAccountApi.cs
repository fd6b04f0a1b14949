/*
 * Declares two Refit PUT calls that send a RequestUserAccountAction as JSON to ask for a password
 * or username change. Each returns the raw HttpResponseMessage, so callers must check the status
 * themselves.
 */
using BraraRen.ApiClient.Base;
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Api.Interfaces
{
    [Headers(HeaderValues.CONTENT_TYPE_APPLICATION_JSON)]
    public interface ILocalUserAccountApi : IApi
    {
        /// <summary>
        /// Adds AuthenticationHeader on top of the interface-level JSON content type.
        /// </summary>
        [Headers(
            AuthenticationHeader,
            HeaderValues.CONTENT_TYPE_APPLICATION_JSON)]
        [Put("/v2/localUserAccounts/connect/requestChangePassword")]
        public Task<HttpResponseMessage> RequestChangePassword(
            [Body]
            RequestUserAccountAction action);

        [Headers(
            AuthenticationHeader,
            HeaderValues.CONTENT_TYPE_APPLICATION_JSON)]
        [Put("/v2/localUserAccounts/connect/requestChangeUsername")]
        public Task<HttpResponseMessage> RequestChangeUsername(
            [Body]
            RequestUserAccountAction action);

    }
}
