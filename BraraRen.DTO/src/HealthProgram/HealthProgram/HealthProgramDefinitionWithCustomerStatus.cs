using System.Collections.Generic;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// A program definition as one customer sees it: its content sets carry the customer's status.
/// </summary>
public record HealthProgramDefinitionWithCustomerStatus : HealthProgramDefinition
{
    public new ProgramContentDefinitionWithCustomerStatus Content { get; set; } = null!;
}

/// <summary>
/// The content of a program with the customer's status on each set.
/// </summary>
public record ProgramContentDefinitionWithCustomerStatus : ProgramContentDefinition
{
    public new List<ProgramContentSetWithCustomerStatus> ContentSets { get; set; } = new();
}

/// <summary>
/// A content set with the customer's status (a KnownProgramContentCustomerStatus value, or
/// "not-yet-available"), how much of it is done, and the customer's status on each item.
/// </summary>
public record ProgramContentSetWithCustomerStatus : ProgramContentSet
{
    public string Status { get; set; }

    public double PercentComplete { get; set; }

    public new List<ProgramContentWithCustomerStatus> Content { get; set; } = new();
}
