/*
 * Request record with one flag, DeactivateOnly, for the deactivate-account call.
 */
namespace BraraRen.DTO.Account
{
    public record DeactivateAccountRequestDTO
    {
        public bool DeactivateOnly { get; set; }
    }
}
