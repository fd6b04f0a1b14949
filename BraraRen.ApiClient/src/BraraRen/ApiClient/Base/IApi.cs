namespace BraraRen.ApiClient.Base
{
    /// <summary>
    /// Base of every BraraRen API interface. AuthenticationHeader is the header a call names to be sent
    /// as the signed-in customer; Refit fills its value from RefitSettings.AuthorizationHeaderValueGetter.
    /// </summary>
    public interface IApi
    {
        public const string AuthenticationHeader = "Authorization: Bearer";
    }
}
