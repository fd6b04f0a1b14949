/*
 * Requests a customer's earliest and latest measurements across several kinds; Deconstruct unpacks
 * both fields.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.HealthProgram.Measurement;

public record GetEarliestAndLatestCustomerMeasurementsRequest:IHaveCustomerId
{
    public string CustomerId { get; set; }
    public List<string> MeasurementKinds { get; set; }

    /// <summary>
    /// Hands out the list reference itself, not a copy.
    /// </summary>
    public void Deconstruct(out string customerId, out List<string> measurementKinds)
    {
        customerId = CustomerId;
        measurementKinds = MeasurementKinds;
    }
}
