/*
 * Place details reply that pairs a place id with an optional address.
 */
namespace BraraRen.DTO.Address;

public record GetPlaceDetailsResponseDTO
{
    public string PlaceId { get; set; } = null!;
    public AddressDTO? Address { get; set; }
}
