/*
 * Request naming an order together with its store.
 */
namespace BraraRen.DTO.Order
{
    public record GetMobileCrossOrderRequestDTO
    {
        public string? OrderId { get; set; }
        public string? StoreId { get; set; }
    }
}
