/*
 * Summary result with a non-nullable AsAt, a customer id and three HealthProgramSummaryItem lists.
 */
using System;
using System.Collections.Generic;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record GetCustomerHealthProgramSummaryResponse
{
    public DateTimeOffset AsAt { get; set; }
    public string CustomerId { get; set; }
    /// <summary>
    /// Each list starts empty rather than null.
    /// </summary>
    public List<HealthProgramSummaryItem> ActiveInstances { get; set; } = new();
    public List<HealthProgramSummaryItem> ActiveInvitations { get; set; } = new();
    public List<HealthProgramSummaryItem> History { get; set; } = new();
}
