/*
 * Holds a customer's earliest and latest measurement entries; the list defaults to empty.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.HealthProgram.Measurement;

public record GetEarliestAndLatestCustomerMeasurementsResponse
{
    public string CustomerId { get; set; }
    public List<EarliestAndLatestMeasurementDTO> EarliestAndLatestMeasurements { get; set; } = new();
}
