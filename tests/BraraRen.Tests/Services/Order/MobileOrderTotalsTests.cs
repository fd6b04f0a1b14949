/*
 * Builds draft orders from priced or unpriced items and checks the display strings that
 * GetOrderTotalsInfo derives for scripts, shop items, NDSS items, delivery and totals. Each test
 * builds items with Item, wraps them in Draft, sets delivery fields where needed, then reads one
 * totals object.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Services.Order;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Tests.Services.Order;

/// <summary>
/// The totals panels of the cart and checkout read everything from GetOrderTotalsInfo.
/// </summary>
public class MobileOrderTotalsTests
{
    /// <summary>
    /// Copies the identifier into the name and puts one value in both the tax-inclusive and
    /// tax-exclusive prices; a null price makes the item unpriced.
    /// </summary>
    private static OrderItem Item(string source, string id, decimal? price, int quantity = 1) =>
        new() { Source = source, SourceIdentifier = id, Name = id, Quantity = quantity, PriceIncludingTax = price, PriceExcludingTax = price };

    private static MobileOrder Draft(OrderConsignmentKind collection, params OrderItem[] items)
    {
        // Only the wrapped order and the last factory argument are supplied; that factory returns
        // a function that always yields null.
        var order = new MobileOrder(null, null, null,
            new ShoppingApi.Shared.DTO.Order.Order { OrderId = "o1", StoreId = "s1", Status = "draft", OrderItems = new HashSet<OrderItem>(items) },
            (_, _) => _ => null);
        order.CollectionMethod = collection;
        return order;
    }

    [Fact]
    public void Priced_scripts_and_shop_items_add_up()
    {
        // Worked example: two $10 shop items plus a $12.50 script give $32.50, and the item count
        // sums the quantities 2 + 1 = 3.
        var info = Draft(OrderConsignmentKind.Click, Item("ecommerce", "E1", 10m, 2), Item("paper_script", "P1", 12.5m)).GetOrderTotalsInfo();

        Assert.Equal("$12.50", info.ScriptsPriceDisplay);
        Assert.Equal("$20.00", info.ItemsPriceDisplay);
        Assert.Equal("$32.50", info.TotalPriceDisplay);
        Assert.Equal("$32.50", info.HeadlinePriceDisplay);
        Assert.Equal("3 items", info.ItemCountDisplay);
        Assert.False(info.ShowTBCExplanation);
        Assert.False(info.ShowDeliveryFee);
        Assert.True(info.ShowClickAndCollectExplanation);
    }

    [Fact]
    public void An_unpriced_script_makes_the_total_to_be_confirmed()
    {
        var info = Draft(OrderConsignmentKind.Click, Item("ecommerce", "E1", 10m, 3), Item("token_script", "T1", null)).GetOrderTotalsInfo();

        Assert.Equal("$TBC", info.ScriptsPriceDisplay);
        Assert.Equal("$TBC", info.TotalPriceDisplay);
        // With a script unpriced, the headline shows only the known shop total, 3 × $10 = $30.00,
        // followed by a Scripts marker.
        Assert.Equal("$30.00 + Scripts", info.HeadlinePriceDisplay);
        Assert.True(info.ShowTBCExplanation);
    }

    [Fact]
    public void Ndss_items_count_with_the_scripts_not_the_shop_items()
    {
        // The $5 NDSS item joins the $7 script in one $12.00 figure, and with no other shop item
        // AnyEcomItemsThatArentNdss is false.
        var info = Draft(OrderConsignmentKind.Click, Item("ndss", "N1", 5m), Item("paper_script", "P1", 7m)).GetOrderTotalsInfo();

        Assert.True(info.ShowNdss);
        Assert.Equal("$5.00", info.NdssPriceDisplay);
        Assert.True(info.ShowNdssAndScripts);
        Assert.Equal("$12.00", info.NdssAndScriptPriceDisplay);
        Assert.False(info.AnyEcomItemsThatArentNdss);
        Assert.Equal("$12.00", info.TotalPriceDisplay);
    }

    [Theory]
    [InlineData(60, false, 9.95, "FREE")]
    [InlineData(40, false, 9.95, "$9.95")]
    [InlineData(40, true, 9.95, "$TBC")]
    [InlineData(40, false, null, "FREE")]
    public void Delivery_fee_of_a_draft(double shopTotal, bool withScript, double? fee, string expected)
    {
        var items = new List<OrderItem> { Item("ecommerce", "E1", (decimal)shopTotal) };
        if (withScript)
            items.Add(Item("paper_script", "P1", 5m));
        var order = Draft(OrderConsignmentKind.Delivery, items.ToArray());
        order.ShipTo = new OrderConsignment { Line1 = "1 Main St" };
        order.DeliveryFee = (decimal?)fee;
        order.DeliveryFeeFreeThreshold = 50m;

        var info = order.GetOrderTotalsInfo();

        Assert.True(info.ShowDeliveryFee);
        Assert.Equal(expected, info.DeliveryPriceDisplay);
    }

    [Theory]
    [InlineData(OrderConsignmentKind.Delivery, 60, "FREE", "$60.00")]
    [InlineData(OrderConsignmentKind.Click, 40, "", "$40.00")]
    public void A_stored_fee_that_a_draft_does_not_charge_stays_out_of_its_total(OrderConsignmentKind collection, double shopTotal, string delivery, string total)
    {
        var order = Draft(collection, Item("ecommerce", "E1", (decimal)shopTotal));
        order.ShipTo = new OrderConsignment { Line1 = "1 Main St" };
        order.DeliveryFee = 9.95m;
        order.DeliveryFeeFreeThreshold = 50m;

        var info = order.GetOrderTotalsInfo();

        Assert.Equal(delivery, info.DeliveryPriceDisplay);
        Assert.Equal(total, info.TotalPriceDisplay);
    }
}
