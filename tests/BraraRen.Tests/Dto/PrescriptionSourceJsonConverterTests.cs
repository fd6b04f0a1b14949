/*
 * Reads and writes Prescription JSON in the customer and shopping libraries with default
 * serializer options. The source's name picks its subclass wherever name sits among the source's
 * top-level properties. A name found only inside a nested object does not count, and a missing
 * name throws JsonException. A typed source written out reads back equal.
 */
using System.Text.Json;
using Customer = CustomerApi.Shared.DTO.Prescriptions;
using Shopping = ShoppingApi.Shared.DTO.Prescriptions;

namespace BraraRen.Tests.Dto;

/// <summary>
/// The converter is reached through the [JsonConverter] on IPrescriptionSource, as a Prescription's
/// "source" is read and written; both libraries hold one.
/// </summary>
public class PrescriptionSourceJsonConverterTests
{
    /// <summary>
    /// The raw source JSON is spliced into a fixed prescription; $$ makes {{...}} the
    /// interpolation, so single braces stay literal.
    /// </summary>
    private static string Json(string source) => $$"""{ "prescription_id": "p1", "authored_on": "2024-03-05", "source": {{source}} }""";

    [Fact]
    public void The_name_picks_the_source_type_in_either_library()
    {
        // name comes last here and first in the pharmacy case, so the converter must find it at
        // any position among the source's properties.
        var asl = Json("""{ "value": "v", "asl_id": "a7", "name": "asl" }""");
        var pharmacy = Json("""{ "name": "pharmacy", "value": "v", "customer_store_id": "s1", "store_id": "s2" }""");
        var other = Json("""{ "name": "fax", "value": "v" }""");

        Assert.Equal("a7", Assert.IsType<Customer.AslPrescriptionSource>(JsonSerializer.Deserialize<Customer.Prescription>(asl)!.Source).AslId);
        Assert.Equal("s1", Assert.IsType<Customer.PharmacyPrescriptionSource>(JsonSerializer.Deserialize<Customer.Prescription>(pharmacy)!.Source).CustomerStoreId);
        // fax matches no subclass, so the base PrescriptionSource is read with its name kept.
        Assert.Equal("fax", Assert.IsType<Customer.PrescriptionSource>(JsonSerializer.Deserialize<Customer.Prescription>(other)!.Source).Name);

        Assert.Equal("a7", Assert.IsType<Shopping.AslPrescriptionSource>(JsonSerializer.Deserialize<Shopping.Prescription>(asl)!.Source).AslId);
        // The two libraries read pharmacy into types with different ids: customer_store_id is
        // checked on the customer side, store_id on the shopping side.
        Assert.Equal("s2", Assert.IsType<Shopping.PharmacyPrescriptionSource>(JsonSerializer.Deserialize<Shopping.Prescription>(pharmacy)!.Source).StoreId);
        Assert.Equal("fax", Assert.IsType<Shopping.PrescriptionSource>(JsonSerializer.Deserialize<Shopping.Prescription>(other)!.Source).Name);
    }

    [Fact]
    public void A_name_inside_a_nested_object_is_passed_over()
    {
        // The nested extra object comes first and holds name "pharmacy"; it must be skipped whole
        // so the top-level "asl" picks the type.
        var json = Json("""{ "extra": { "name": "pharmacy" }, "value": "v", "asl_id": "a7", "name": "asl" }""");

        Assert.Equal("a7", Assert.IsType<Shopping.AslPrescriptionSource>(JsonSerializer.Deserialize<Shopping.Prescription>(json)!.Source).AslId);
    }

    [Fact]
    public void A_source_without_a_name_is_rejected()
    {
        var json = Json("""{ "value": "v" }""");

        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Customer.Prescription>(json));
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Shopping.Prescription>(json));
    }

    [Fact]
    public void A_source_round_trips_with_the_fields_of_its_type()
    {
        var customer = new Customer.Prescription { Source = new Customer.AslPrescriptionSource("asl", "v", "a7") };
        var shopping = new Shopping.Prescription { Source = new Shopping.PharmacyPrescriptionSource("pharmacy", "v", "s1") };

        var customerBack = JsonSerializer.Deserialize<Customer.Prescription>(JsonSerializer.Serialize(customer))!;
        var shoppingBack = JsonSerializer.Deserialize<Shopping.Prescription>(JsonSerializer.Serialize(shopping))!;

        // The read-back source must equal the one written, so the subclass is chosen again from
        // the written name.
        Assert.Equal(customer.Source, customerBack.Source);
        Assert.Equal(shopping.Source, shoppingBack.Source);
    }
}
