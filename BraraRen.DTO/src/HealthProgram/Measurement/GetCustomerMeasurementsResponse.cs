/*
 * Holds one customer's measurements of a kind over optional NodaTime dates, with an average kind
 * label.
 */
using System.Collections.Generic;
using NodaTime;

namespace BraraRen.DTO.HealthProgram.Measurement;

public record GetCustomerMeasurementsResponse
{
    public string CustomerId { get; set; }
    public string MeasurementKind { get; set; }
    public LocalDate? FromDate { get; set; }
    public LocalDate? ToDate { get; set; }
    public string AverageKind { get; set; }
    /// <summary>
    /// Empty list by default, not null.
    /// </summary>
    public List<MeasurementDTO> Measurements { get; set; } = new();
}
