/*
 * Checks the dashboard element converter, which reads each item of a section's content as the
 * subclass its element_kind names and writes it back with that subclass's fields. An unrecognised
 * kind is kept as the base element, with its unmapped fields held in Extensions. Sections read
 * from JSON can be written back along with new elements, and input with no kind, or that is not an
 * object, is rejected with JsonException.
 */
using System.Linq;
using System.Text.Json;
using CustomerApi.Shared.Converters;
using CustomerApi.Shared.Dashboard;

namespace BraraRen.Tests.Dto;

public class DashboardElementConverterTests
{
    /// <summary>
    /// Every call here passes these options; the converter applies to DashboardElement values,
    /// including the items of a section's list.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new() { Converters = { new DashboardElementConverter() } };

    [Fact]
    public void Each_element_is_read_as_the_type_its_kind_names()
    {
        const string json = """
            { "section_kind": "home", "content": [
              { "element_title": "Nothing yet", "element_kind": "blank_slate", "action_kind": "open" },
              { "element_kind": "order_summary", "order_id": "o1", "store_name": "Main St" },
              { "element_kind": "asl_summary", "patient_name": "Ann" },
              { "element_kind": "something_new", "element_identifier": "e4", "extra": 1 } ] }
            """;

        var content = JsonSerializer.Deserialize<DashboardSection>(json, Options)!.Content;

        var blank = Assert.IsType<BlankSlateElement>(content[0]);
        Assert.Equal(("Nothing yet", "open"), (blank.ElementTitle, blank.ActionKind));
        var order = Assert.IsType<OrderSummaryElement>(content[1]);
        Assert.Equal(("o1", "Main St"), (order.OrderId, order.StoreName));
        Assert.Equal("Ann", Assert.IsType<AslSummaryElement>(content[2]).PatientName);
        // something_new maps to no subclass, so the result is exactly DashboardElement (IsType
        // checks the exact type), with the unmapped property extra kept in Extensions.
        var unknown = Assert.IsType<DashboardElement>(content[3]);
        Assert.Equal(("something_new", "e4"), (unknown.ElementKind, unknown.ElementIdentifier));
        Assert.True(unknown.Extensions!.ContainsKey("extra"));
    }

    [Fact]
    public void An_element_is_written_with_the_fields_of_its_own_type()
    {
        // Content is already created by the section, so this collection initializer adds to it
        // rather than assigning a new list.
        var section = new DashboardSection { SectionKind = "home", Content = { new OrderSummaryElement { OrderId = "o1" } } };

        var element = JsonDocument.Parse(JsonSerializer.Serialize(section, Options)).RootElement.GetProperty("content")[0];

        // Written through the base-typed list, the element still gets element_kind from its type
        // and the subclass's order_id.
        Assert.Equal("order_summary", element.GetProperty("element_kind").GetString());
        Assert.Equal("o1", element.GetProperty("order_id").GetString());
    }

    [Fact]
    public void An_element_of_an_unknown_kind_and_an_image_without_a_height_can_be_written_back()
    {
        var section = JsonSerializer.Deserialize<DashboardSection>("""{ "content": [ { "element_kind": "medication_action_summary", "element_identifier": "m1" } ] }""", Options)!;
        // ImageHeight is left unset; writing the section must still succeed and give the element
        // its own kind.
        section.Content.Add(new MarketingContentImageOnlyElement { ImageWidth = 1200 });

        var content = JsonDocument.Parse(JsonSerializer.Serialize(section, Options)).RootElement.GetProperty("content");

        Assert.Equal(("medication_action_summary", "m1"), (content[0].GetProperty("element_kind").GetString(), content[0].GetProperty("element_identifier").GetString()));
        Assert.Equal("marketing_content_image_only", content[1].GetProperty("element_kind").GetString());
    }

    /// <summary>
    /// A JSON array is not an element object, so it fails the same way as an object without
    /// element_kind.
    /// </summary>
    [Theory]
    [InlineData("""{ "element_title": "no kind" }""")]
    [InlineData("""[]""")]
    public void An_element_without_a_kind_is_rejected(string json) =>
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<DashboardElement>(json, Options));
}
