/*
 * Response to an address update, with no fields and so no data.
 */
namespace BraraRen.DTO.Address;

public record UpdateAddressResponseDTO
{
}
