/*
 * Checks that a product DTO without extensions writes Price and PriceOnSale under the
 * excluding-tax property names.
 */
using System.Text.Json;
using ShoppingApi.Shared.DTO.Product;

namespace BraraRen.Tests.Dto;

public class StoreProductSummaryTests
{
    [Fact]
    public void A_product_without_extensions_is_written_with_its_prices_untaxed()
    {
        // 11 and 5.5 come back as written, so no tax is taken off on output.
        var product = JsonDocument.Parse(JsonSerializer.Serialize(new StoreProductSummaryDTO { Price = 11m, PriceOnSale = 5.5m })).RootElement;

        Assert.Equal((11m, 5.5m), (product.GetProperty("price_excluding_tax").GetDecimal(), product.GetProperty("price_on_sale_excluding_tax").GetDecimal()));
    }
}
