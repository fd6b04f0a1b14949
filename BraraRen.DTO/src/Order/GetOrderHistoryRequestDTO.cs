/*
 * Empty request; order history takes no input parameters.
 */
namespace BraraRen.DTO.Order
{
    public record GetOrderHistoryRequestDTO
    {
    }
}
