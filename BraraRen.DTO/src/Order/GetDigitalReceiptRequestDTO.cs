/*
 * Request naming the digital receipt to fetch.
 */
namespace BraraRen.DTO.Order
{
    public record GetDigitalReceiptRequestDTO
    {
        public string? DigitalReceiptId { get; set; }
    }
}
