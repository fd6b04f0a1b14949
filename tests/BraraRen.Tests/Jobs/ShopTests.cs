/*
 * Exercises shopping: categories and search, cart quantity limits, checkout with delivery,
 * purchase history and changing stores. Every test goes through Shop, which prepends Device.SignUp
 * and returns the whole transcript for slicing with Device.After. AddParacetamol and ToSurryHills
 * are shared command prefixes. The prices checked fit together: paracetamol costs $4.99, lozenges
 * $6.00 and standard delivery $9.95.
 */
namespace BraraRen.Tests.Jobs;

/// <summary>The shopping side, each run from a new sign-up at Pharmacy Newtown.</summary>
[Collection("device")]
public class ShopTests
{
    /// <summary>
    /// Searches "para" and taps the first Add to order button shown.
    /// </summary>
    private const string AddParacetamol = "tap Shopping\ntype Search for products and brands para\ntap Add to order\n";

    /// <summary>
    /// Finds a store by suburb and picks the Surry Hills pharmacy; both store-change tests use it.
    /// </summary>
    private const string ToSurryHills = "type Postcode / Suburb Surry\ntap Surry Hills NSW 2010\ntap Pharmacy Surry Hills · < 0 km · Click & Collect Available\n";

    private static string Shop(string commands) => Device.Run(Device.SignUp + commands);

    [Fact]
    public void Categories_and_search_find_products_and_the_detail_page_adds_one_to_the_order()
    {
        var output = Shop("tap Shopping\ntap Pain relief\ntap Muscle pain\ntap chevron-left\ntap chevron-left\n" +
                          "type Search for products and brands para\ntap Paracetamol 500mg 20 tablets^\ntap Description\ntap Add to order\ntap +\ntap myOrder\n");

        var muscle = Device.After(output, "tap Muscle pain");
        // Muscle pain lists two items, heat rub among them and no paracetamol.
        Assert.Contains("(2 items)", muscle);
        Assert.Contains("Heat rub 100g^", muscle);
        Assert.DoesNotContain("Paracetamol", muscle);
        Assert.Contains("Fast relief of pain and fever.", Device.After(output, "tap Description"));
        Assert.Contains("Paracetamol 500mg 20 tablets", Device.LastScreen(output));
        // The + after adding raises the quantity to 2, so the line shows 2 × $4.99 = $9.98.
        Assert.Contains("- · 2 · + · $9.98", Device.LastScreen(output));
    }

    [Fact]
    public void Cart_quantities_keep_to_the_product_limit_and_the_total_follows()
    {
        var output = Shop("tap myOrder\ntap Add items\ntype Search for products and brands para\ntap Add to order\n" +
                          "type Search for products and brands throat\ntap Add to order\ntap close\ntap +\ntap +\ntap -\ntap -\n");

        // The first + takes paracetamol to 2 beside one pack of lozenges: 2 × $4.99 + $6.00 =
        // $15.98 for 3 items; the second + is refused at the limit of 2.
        Assert.Contains("$15.98\n3 items", Device.After(output, "tap +"));
        Assert.Contains("You cannot order more than 2 of this item.", Device.After(output, "tap +", 2));
        var last = Device.LastScreen(output);
        Assert.DoesNotContain("Paracetamol", last);
        Assert.Contains("Throat lozenges 16 pack", last);
        // The two minus taps take paracetamol from 2 to 0, removing its line, so the lozenges are
        // left alone at $6.00.
        Assert.Contains("$6.00\n1 item", last);
    }

    [Fact]
    public void Checkout_by_standard_delivery_submits_the_order_with_the_delivery_fee()
    {
        var output = Shop(AddParacetamol + "tap myOrder\ntap Checkout\ntap Continue\ntap Add\ntype Note to pharmacist Please bag separately\ntap Add note\n" +
                          "tap Continue\ntap Delivery\ntap Standard delivery\ntap Continue\ntap Place Order\n");

        Assert.Contains("Please bag separately", Device.After(output, "tap Add note"));
        // One paracetamol at $4.99 plus $9.95 standard delivery gives $14.94.
        Assert.Contains("Total (Inc. GST)\n$14.94", Device.After(output, "tap Standard delivery"));
        var submitted = Device.LastScreen(output);
        Assert.Contains("== OrderDetailsPage", submitted);
        Assert.Contains("Your order number is 1000", submitted);
        Assert.Contains("made ready for delivery", submitted);
        Assert.Contains("Delivery (inc. GST)\n$9.95\nTotal (inc. GST)\n$14.94", submitted);
    }

    [Fact]
    public void A_submitted_order_is_in_the_purchase_history_with_its_details_and_an_in_store_receipt_opens()
    {
        // The feedback prompts are declined with Not Really and Not right now before the history
        // opens; wait 2 lets the history load.
        var output = Shop(AddParacetamol + "tap myOrder\ntap Checkout\ntap Continue\ntap Continue\ntap Continue\ntap Place Order\nanswer Done\ntap Done\nwait 1\n" +
                          "tap Not Really\ntap Not right now\ntap More\ntap Purchase History\nwait 2\ntap Order #R-58213\ntap Click & Collect Order #100001\n");

        var history = Device.After(output, "wait 2");
        Assert.Contains("* Click & Collect Order #100001 · ", history);
        Assert.Contains("$4.99 · Order Received", history);
        // The in-store order carries a receipt that opens a file on the phone, while the app order
        // opens its details page.
        Assert.Contains("* Click & Collect Order #R-58213 · [receipt]", history);
        Assert.Contains("[phone opened] file: ", Device.After(output, "tap Order #R-58213"));
        var details = Device.LastScreen(output);
        Assert.Contains("== OrderDetailsPage", details);
        Assert.Contains("Paracetamol 500mg 20 tablets · Qty x 1 · $4.99", details);
    }

    [Fact]
    public void Shopping_at_another_store_moves_the_order_there_without_what_it_does_not_stock()
    {
        // Heat rub and then paracetamol go in the order before the store changes; answer Change
        // accepts moving the order.
        var output = Shop("tap Shopping\ntype Search for products and brands heat\ntap Add to order\ntype Search for products and brands para\ntap Add to order\n" +
                          "tap Change\n" + ToSurryHills + "tap View store details\nback\ntap Shop at store\nanswer Change\ntap myOrder\n");

        var profile = Device.After(output, "tap View store details");
        Assert.Contains("455 Crown Street, Surry Hills NSW 2010", profile);
        Assert.Contains("Monday\n08:00am - 07:00pm", profile);
        var order = Device.LastScreen(output);
        Assert.Contains("Pharmacy Surry Hills", order);
        Assert.Contains("Paracetamol 500mg 20 tablets", order);
        // The heat rub is dropped because the new store does not stock it, and the paracetamol
        // moves with the order.
        Assert.DoesNotContain("Heat rub", order);
    }

    [Fact]
    public void A_new_primary_store_is_saved_and_an_empty_order_follows_it()
    {
        var output = Shop("tap More\ntap Pharmacy\ntap Change Pharmacy\n" + ToSurryHills + "tap Select Store\nback\ntap Pharmacy\ntap myOrder\n");

        Assert.Contains("MelveNor Zalretor Pharmacy Newtown", Device.After(output, "tap Pharmacy"));
        // The second visit to the Pharmacy page shows the newly chosen store.
        Assert.Contains("MelveNor Zalretor Pharmacy Surry Hills\nClick & Collect Available", Device.After(output, "tap Pharmacy", 2));
        // The empty order now names Surry Hills as its store.
        Assert.Contains("home\nPharmacy Surry Hills", Device.LastScreen(output));
    }
}
