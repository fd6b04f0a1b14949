/*
 * Login configurations share an Idp name. The remote variant adds nothing, and the local variant
 * carries a username and password.
 */
using LoginResult = IdentityModel.OidcClient.LoginResult;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient.Models
{
    public class LoginConfig
    {
        public string Idp { get; set; }
    }

    public class RemoteLoginConfig : LoginConfig
    {
    }

    public class LocalLoginConfig : LoginConfig
    {
        public LocalLoginConfig(string username, string password)
        {
            // Fixed to "local" at construction, though the public setter still lets it be changed
            // afterwards.
            Idp = "local";
            Username = username;
            Password = password;
        }

        public string Username { get; set; }
        public string Password { get; set; }
    }
}
