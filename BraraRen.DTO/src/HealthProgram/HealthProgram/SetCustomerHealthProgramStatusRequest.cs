namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Sets the status of one program instance (a KnownHealthProgramInstanceStatus value such as
/// "active" or "abandoned"), with an optional reason.
/// </summary>
public record SetCustomerHealthProgramStatusRequest
{
    public string? InstanceId { get; set; }
    public string? Status { get; set; }
    public string? Reason { get; set; }
}

/// <summary>
/// Carries no data; success alone is the result.
/// </summary>
public record SetCustomerHealthProgramStatusResponse
{
}
