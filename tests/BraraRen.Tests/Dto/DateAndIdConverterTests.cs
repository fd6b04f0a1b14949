/*
 * Runs the same checks against the LocalDate converters of both DTO libraries, passed in through
 * MemberData, and checks that Id is serialized as a bare JSON number. Dates are written and read
 * as ISO yyyy-MM-dd strings. Other formats and null are refused by the non-nullable converters,
 * while the nullable ones write and read null.
 */
using System.Text.Json;
using BraraRen.DTO.HealthProgram;
using NodaTime;
using Customer = CustomerApi.Shared.DTO.Prescriptions.Converters;
using Shopping = ShoppingApi.Shared.DTO.Prescriptions.Converters;

namespace BraraRen.Tests.Dto;

public class DateAndIdConverterTests
{
    private static readonly LocalDate March5 = new(2024, 3, 5);

    private static JsonSerializerOptions With(System.Text.Json.Serialization.JsonConverter converter) => new() { Converters = { converter } };

    /// <summary>
    /// Each entry is one theory case, so every date test below runs once per library.
    /// </summary>
    public static TheoryData<JsonSerializerOptions> DateOptions => new()
    {
        With(new Customer.NodaTimeLocalDateJsonConverter()), With(new Shopping.NodaTimeLocalDateJsonConverter()),
    };

    public static TheoryData<JsonSerializerOptions> NullableDateOptions => new()
    {
        With(new Customer.NullableNodaTimeLocalDateJsonConverter()), With(new Shopping.NullableNodaTimeLocalDateJsonConverter()),
    };

    [Theory]
    [MemberData(nameof(DateOptions))]
    public void A_date_is_an_iso_string(JsonSerializerOptions options)
    {
        Assert.Equal("\"2024-03-05\"", JsonSerializer.Serialize(March5, options));
        Assert.Equal(March5, JsonSerializer.Deserialize<LocalDate>("\"2024-03-05\"", options));
        // A day-first string and a JSON null both throw; the exception type is left open.
        Assert.ThrowsAny<System.Exception>(() => JsonSerializer.Deserialize<LocalDate>("\"05/03/2024\"", options));
        Assert.ThrowsAny<System.Exception>(() => JsonSerializer.Deserialize<LocalDate>("null", options));
    }

    [Theory]
    [MemberData(nameof(NullableDateOptions))]
    public void A_nullable_date_reads_and_writes_null(JsonSerializerOptions options)
    {
        // An array mixing a date and a null puts both branches of the nullable converter through
        // one write and one read.
        Assert.Equal("[\"2024-03-05\",null]", JsonSerializer.Serialize(new LocalDate?[] { March5, null }, options));
        Assert.Equal(new LocalDate?[] { March5, null }, JsonSerializer.Deserialize<LocalDate?[]>("[\"2024-03-05\",null]", options));
    }

    [Fact]
    public void An_id_is_its_bare_number()
    {
        Assert.Equal("42", JsonSerializer.Serialize(new Id(42)));
        // 9007199254740993 is 2^53 + 1, the first integer a double cannot hold exactly, so it
        // round-trips only if Id is read as a 64-bit integer.
        Assert.Equal(new Id(9007199254740993), JsonSerializer.Deserialize<Id>("9007199254740993"));
        // A quoted number and a fraction both throw JsonException: only a JSON integer token is
        // accepted.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Id>("\"42\""));
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Id>("4.5"));
    }
}
