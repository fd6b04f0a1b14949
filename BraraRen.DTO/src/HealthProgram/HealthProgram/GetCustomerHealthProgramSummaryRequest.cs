/*
 * Requests a program summary for a customer at an optional DateTimeOffset point in time.
 */
using System;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record GetCustomerHealthProgramSummaryRequest : IHaveCustomerId
{
    public string? CustomerId { get; set; }
    /// <summary>
    /// Null means no instant was given.
    /// </summary>
    public DateTimeOffset? AsAt { get; set; }

    public void Deconstruct(out string? customerId, out DateTimeOffset? asAt)
    {
        customerId = CustomerId;
        asAt = AsAt;
    }
}
