/*
 * Adds store-level fields to a product summary, around a stored Price and an optional PriceOnSale.
 * Every other price field has only a getter and is computed from those two and from
 * Extensions.IsTaxable. The nullable ones are left out of the output when null.
 */
namespace ShoppingApi.Shared.DTO.Product;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public record StoreProductSummaryDTO : ProductSummaryDTO
{
    [JsonPropertyName("action")]
    public string? Action { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("action_context")]
    public Dictionary<string, object>? ActionContext { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("availability")]
    public string? Availability { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("availability_description")]
    public string? AvailabilityDescription { get; set; }

    [JsonPropertyName("is_on_sale")]
    public bool IsOnSale
    {
        // A missing PriceOnSale makes the comparison false, so no sale price means not on sale. A
        // sale price equal to or above Price also gives false.
        get => this.PriceOnSale < this.Price;
    }

    [JsonPropertyName("price")]
    public decimal Price { get; set; }

    [JsonPropertyName("price_excluding_tax")]
    public decimal PriceExcludingTax
    {
        // When taxable, one eleventh is taken off, so 110 gives 110 - 10 = 100. If Extensions is
        // null or IsTaxable is not true, Price comes back unchanged.
        get => this.Extensions?.IsTaxable == true ? Price - Price / 11 : Price;
    }

    [JsonPropertyName("price_including_tax")]
    public decimal PriceIncludingTax
    {
        // Price is treated as already including tax.
        get => this.Price;
    }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("price_on_sale")]
    public decimal? PriceOnSale { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("price_on_sale_discount_amount")]
    public decimal? PriceOnSaleDiscountAmount
    {
        // This is null unless there is a sale price below Price. For example, Price 110 with a
        // sale price of 88 gives 22.
        get => this.PriceOnSale < this.Price ? this.Price - this.PriceOnSale : null;
    }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("price_on_sale_discount_percent")]
    public decimal? PriceOnSaleDiscountPercent
    {
        // The result is a fraction, not a percentage: 1 - 88/110 = 0.2, rounded to two decimals.
        // The null-forgiving Value is reached only after the comparison has found a sale price.
        get => this.PriceOnSale < this.Price
            ? decimal.Round(1 - this.PriceOnSale!.Value / this.Price, 2)
            : null;
    }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("price_on_sale_excluding_tax")]
    public decimal? PriceOnSaleExcludingTax
    {
        get
        {
            // This applies the same one-eleventh deduction as PriceExcludingTax, but to the sale
            // price, so 88 becomes 88 - 8 = 80.
            const int gst = 11;

            if (!this.PriceOnSale.HasValue)
            {
                return null;
            }

            // If there is no Extensions or the product is not taxable, the sale price passes
            // through unchanged.
            if (this.Extensions?.IsTaxable != true)
            {
                return this.PriceOnSale;
            }

            decimal? priceOnSaleGST = this.PriceOnSale / gst;

            if (this.PriceOnSale.HasValue && priceOnSaleGST.HasValue)
            {
                return this.PriceOnSale - priceOnSaleGST;
            }
            else
            {
                return null;
            }
        }
    }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("price_on_sale_including_tax")]
    public decimal? PriceOnSaleIncludingTax
    {
        get => this.PriceOnSale;
    }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("store_id")]
    public string? StoreId { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    [JsonPropertyName("store_product_id")]
    public string? StoreProductId { get; set; }
}
