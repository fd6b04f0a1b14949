/*
 * Checks the order item extensions: how an item's Source maps to its kind and canonical group, how
 * qualified identifiers are built, and how ASL items are recognised from the JSON Data payload.
 */
using System.Text.Json;
using BraraRen.Mobile.Core.Services.Order;
using ShoppingApi.Shared.DTO.Order;
using ShoppingApi.Shared.Enum;

namespace BraraRen.Tests.Services.Order;

/// <summary>
/// Cart grouping, totals and the add/remove buttons all rest on how an order item's source maps to
/// its kind and on the identifier an item is matched by.
/// </summary>
public class OrderItemExtensionsTests
{
    /// <summary>
    /// Both "token_script" and "eScript" map to ElectronicScript. Matching is case-sensitive, so
    /// "Ecommerce" gives Unset.
    /// </summary>
    [Theory]
    [InlineData("ecommerce", OrderItemKind.Ecommerce, CanonicalOrderItemKind.Ecom)]
    [InlineData("ndss", OrderItemKind.Ndss, CanonicalOrderItemKind.Ecom)]
    [InlineData("paper_script", OrderItemKind.PaperScript, CanonicalOrderItemKind.Medication)]
    [InlineData("token_script", OrderItemKind.ElectronicScript, CanonicalOrderItemKind.Medication)]
    [InlineData("eScript", OrderItemKind.ElectronicScript, CanonicalOrderItemKind.Medication)]
    [InlineData("photo_script", OrderItemKind.PhotoScript, CanonicalOrderItemKind.Medication)]
    [InlineData("Ecommerce", OrderItemKind.Unset, CanonicalOrderItemKind.Unset)]
    public void Source_decides_kind_and_group(string source, OrderItemKind kind, CanonicalOrderItemKind canonical)
    {
        var item = new OrderItem { Source = source, SourceIdentifier = "X" };

        Assert.Equal(kind, item.GetOrderItemKind());
        Assert.Equal(canonical, item.GetCanonicalOrderItemKind());
    }

    [Fact]
    public void Ndss_items_are_matched_per_customer()
    {
        // Data is parsed from JSON text or left null, and the item is wrapped in NdssOrderItem
        // before its identifier is asked for.
        OrderItem Ndss(string data) => new NdssOrderItem(new OrderItem
        {
            Source = "ndss", SourceIdentifier = "SKU1", Data = data == null ? null : JsonDocument.Parse(data).RootElement,
        });

        // The customer_id from Data prefixes the identifier, and with no Data the prefix becomes
        // "self"; items from other sources are just source and identifier joined by a dot.
        Assert.Equal("C1.ndss.SKU1", Ndss("{\"customer_id\":\"C1\"}").GetQualifiedIdentifier());
        Assert.Equal("self.ndss.SKU1", Ndss(null).GetQualifiedIdentifier());
        Assert.Equal("paper_script.P1", new OrderItem { Source = "paper_script", SourceIdentifier = "P1" }.GetQualifiedIdentifier());
    }

    /// <summary>
    /// Only a prescription_source of "asl" counts; any other source, or no Data at all, gives
    /// false.
    /// </summary>
    [Theory]
    [InlineData("{\"prescription_source\":\"asl\"}", true)]
    [InlineData("{\"prescription_source\":\"pharmacy\"}", false)]
    [InlineData(null, false)]
    public void Asl_items_are_told_by_their_prescription_source(string data, bool isAsl)
    {
        var item = new OrderItem { Source = "token_script", SourceIdentifier = "T1", Data = data == null ? null : JsonDocument.Parse(data).RootElement };

        Assert.Equal(isAsl, item.IsAsl());
    }
}
