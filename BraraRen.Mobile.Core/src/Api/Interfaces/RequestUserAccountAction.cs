namespace BraraRen.Mobile.Core.Api.Interfaces
{
    /// <summary>
    /// Body of the identity API's account requests (change of username or password) for a user.
    /// </summary>
    public class RequestUserAccountAction
    {
        public string Username { get; set; }
    }
}
