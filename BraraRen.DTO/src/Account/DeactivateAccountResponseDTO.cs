/*
 * Response record carrying one Deleted flag for the deactivate-account call.
 */
namespace BraraRen.DTO.Account
{
    public record DeactivateAccountResponseDTO
    {
        public bool Deleted { get; set; }
    }
}
