/*
 * Login configuration naming the kind of test user to generate, with Idp left unset.
 */
using BraraRen.DTO.Debug;

namespace BraraRen.Mobile.Core.Services.Core.Authentication.AuthClient.Models
{
    public class GenerateTestUserLoginConfig : LoginConfig
    {
        public GenerateTestUserLoginConfig()
        {
        }
        
        public TestUserKind Kind { get; set; }
    }
}
