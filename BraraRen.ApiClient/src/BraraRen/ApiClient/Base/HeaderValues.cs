namespace BraraRen.ApiClient.Base
{
    /// <summary>
    /// Header lines for Refit [Headers] attributes.
    /// </summary>
    public static class HeaderValues
    {
        public const string CONTENT_TYPE_APPLICATION_JSON = "Content-Type: application/json";
    }
}
