/*
 * Defines the JSON contracts for adding customer measurements and for querying them by kind, date
 * range and average kind. MeasurementDTO is polymorphic: the serializer tags each object with
 * "_base", "Int32" or "Double", so a list typed as the base record can carry typed values and come
 * back as the same derived type. The generic subclass stores its typed value in the base Value
 * property, so the base and typed views always hold the same value.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using SyveRia.Data;
using NodaTime;

namespace BraraRen.DTO.HealthProgram.Measurement;

[JsonDerivedType(typeof(MeasurementDTO), typeDiscriminator: "_base")]
[JsonDerivedType(typeof(MeasurementDTO<int>), typeDiscriminator: nameof(Int32))]
[JsonDerivedType(typeof(MeasurementDTO<double>), typeDiscriminator: nameof(Double))]
public record MeasurementDTO
{
    /// <summary>
    /// Id is left out of the output when it is null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Id { get; set; } = null!;
    public string Source { get; set; } = null!;
    public string MeasurementKind { get; set; } = null!;
    public DateTimeOffset Timestamp { get; set; }
    public LocalDate ForDate { get; set; }
    public string ValueKind { get; set; } = null!;
    /// <summary>
    /// RawValue is never serialized, so it exists only in process and is not filled from JSON.
    /// </summary>
    [JsonIgnore] public string RawValue { get; set; } = null!;
    /// <summary>
    /// Holds the value as object. Reading it through MeasurementDTO&lt;T&gt; unboxes it to T, so a
    /// boxed int read as MeasurementDTO&lt;double&gt; throws InvalidCastException.
    /// </summary>
    public object Value { get; set; } = null!;
    public string? Notes { get; set; }
}

public record MeasurementDTO<T> : MeasurementDTO
{
    /// <summary>
    /// Named "value" so the typed property takes the base property's JSON name; serializing
    /// through the derived type writes one Value of type T.
    /// </summary>
    [JsonPropertyName("value")] public new T Value { get => (T) base.Value; set => base.Value = value; }
}

// Add

public record AddCustomerMeasurementsRequest : IHaveCustomerId
{
    public string CustomerId { get; set; } = null!;
    public string ProgramInstanceId { get; set; } = null!;
    public List<MeasurementDTO> Measurements { get; set; } = new();

    /// <summary>
    /// Enables var (customerId, programInstanceId, measurements) = request; the list is returned by
    /// reference, so changing it changes the request.
    /// </summary>
    public void Deconstruct(out string customerId, out string programInstanceId, out List<MeasurementDTO> measurements)
    {
        customerId = CustomerId;
        programInstanceId = ProgramInstanceId;
        measurements = Measurements;
    }
}

public record AddCustomerMeasurementsResponse
{
    public int Added { get; set; }
    public int Updated { get; set; }
}

// Get

public record GetCustomerMeasurementsRequest<TMeasurement> : IHaveCustomerId
{
    public string CustomerId { get; set; } = null!;
    public string MeasurementKind { get; set; } = null!;
    public LocalDate? FromDate { get; set; }
    public LocalDate? ToDate { get; set; }
    public string? AverageKind { get; set; }

    public void Deconstruct(out string customerId, out string measurementKind, out LocalDate? fromDate, out LocalDate? toDate, out string? averageKind)
    {
        customerId = CustomerId;
        measurementKind = MeasurementKind;
        fromDate = FromDate;
        toDate = ToDate;
        averageKind = AverageKind;
    }
}

public record GetCustomerMeasurementsResponse<TMeasurement>
{
    public string CustomerId { get; set; } = null!;
    public string MeasurementKind { get; set; } = null!;
    public LocalDate? FromDate { get; set; }
    public LocalDate? ToDate { get; set; }
    public string? AverageKind { get; set; }
    
    /// <summary>
    /// Each element is the generic type, so Value is written as T.
    /// </summary>
    public List<MeasurementDTO<TMeasurement>> Measurements { get; set; } = new();
}

/// <summary>
/// Unlike the generic request, MeasurementKind may be null here.
/// </summary>
public record GetCustomerMeasurementsRequest : IHaveCustomerId
{
    public string CustomerId { get; set; } = null!;
    public string? MeasurementKind { get; set; }
    public LocalDate? FromDate { get; set; }
    public LocalDate? ToDate { get; set; }
    public string? AverageKind { get; set; }

    public void Deconstruct(out string customerId, out string? measurementKind, out LocalDate? fromDate, out LocalDate? toDate, out string? averageKind)
    {
        customerId = CustomerId;
        measurementKind = MeasurementKind;
        fromDate = FromDate;
        toDate = ToDate;
        averageKind = AverageKind;
    }
}
