/*
 * Three immutable source variants share IPrescriptionSource. Each one carries a name and a value,
 * and two add their own id string. Equality compares every member. PrescriptionGroup.For tells
 * them apart by type pattern, checking only for the pharmacy variant.
 */
using System.Text.Json.Serialization;

#pragma warning disable 1591

namespace ShoppingApi.Shared.DTO.Prescriptions;

public readonly record struct AslPrescriptionSource(
    [property: JsonPropertyName("name")] string  Name,
    [property: JsonPropertyName("value")] string Value,
    [property: JsonPropertyName("asl_id")] string AslId) : IPrescriptionSource;
    
public readonly record struct PdsPrescriptionSource(
    [property: JsonPropertyName("name")] string  Name,
    [property: JsonPropertyName("value")] string Value) : IPrescriptionSource;
    
public readonly record struct PharmacyPrescriptionSource(
    [property: JsonPropertyName("name")] string  Name,
    [property: JsonPropertyName("value")] string Value,
    [property: JsonPropertyName("store_id")] string StoreId) : IPrescriptionSource;
