using System;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.Order
{
    /// <remarks>
    /// NOTE!  DTOs within this project are shared with Salesforce and therefore changes are discouraged.  If changed, 
    /// breaking changes will need to be coordinated efforts between CXD, PC, and SFDC teams.
    /// </remarks>
    public record DigitalReceiptSummaryDTO
    {
        /// <summary>
        /// Only DigitalReceiptUrl has a fixed JSON name and is dropped when null; these properties
        /// take their names from the serializer options.
        /// </summary>
        public string DigitalReceiptId { get; set; }

        public bool Persisted { get; set; }

        public string StoreName { get; set; }
        
        public decimal Tax { get; set; }
        
        public decimal Total { get; set; }
        
        public string TransactionId { get; set; }
        
        /// <summary>
        /// DateTimeOffset keeps the offset the transaction was recorded with, so the local time of
        /// day survives serialization.
        /// </summary>
        public DateTimeOffset TransactionAt { get; set; }
        
        /// <summary>
        /// This value is no longer used and should be definitively deprecated by whomever is consuming it.  Now that 
        /// we are in the practice of persisting digital receipts, this information will need to be queried for.
        /// </summary>
        [JsonPropertyName("digital_receipt_url")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? DigitalReceiptUrl { get; set; }
    }
}
