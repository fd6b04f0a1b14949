/*
 * Record holding the store and product IDs, both flagged Mandatory, plus an optional SKU and
 * free-form string extensions for a product-detail lookup.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using BraraRen.DTO.Attributes;

namespace BraraRen.DTO.Product
{
    public record GetProductDetailRequestDTO
    {
        [Mandatory]
        public string StoreId { get; set; }
        [Mandatory]
        public string ProductId { get; set; }
        public string ProductSku { get; set; }
        /// <summary>
        /// Starts empty rather than null, so entries can be added without creating the dictionary
        /// first.
        /// </summary>
        public Dictionary<string, string> Extensions { get; set; } = new Dictionary<string, string>();
    }
}
