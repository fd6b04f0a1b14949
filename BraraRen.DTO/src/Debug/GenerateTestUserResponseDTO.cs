/*
 * Debug response that holds an access token for the generated test user.
 */
using BraraRen.DTO.Base;

namespace BraraRen.DTO.Debug
{
    public class GenerateTestUserResponseDTO
    {
        public string AccessToken { get; set; }
    }
}
