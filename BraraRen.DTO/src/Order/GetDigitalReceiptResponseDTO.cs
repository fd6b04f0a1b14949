/*
 * Response pairing the requested receipt id with its receipt summary.
 */
namespace BraraRen.DTO.Order
{
    public record GetDigitalReceiptResponseDTO
    {
        public string? DigitalReceiptId { get; set; }
        public DigitalReceiptSummaryDTO? Receipt { get; set; }
    }
}
