using System.Collections.Generic;

#nullable enable
namespace BraraRen.DTO.HealthProgram.HealthProgram;
public record RecordContentCompletionRequest : IHaveCustomerId
{
    public string? CustomerId { get; set; }

    public string? ProgramInstanceId { get; set; } // For users who are enrolled, they may be not be accessing the "default" version of a program.

    public string? ContentIdentifier { get; set; }

    /// <summary>
    /// Starts as an empty dictionary rather than null, so callers can add entries without a null
    /// check.
    /// </summary>
    public Dictionary<string, string> ExtensionData { get; set; } = [];

    /// <summary>
    /// Enables positional deconstruction; it hands back the same dictionary instance held by the
    /// request, not a copy.
    /// </summary>
    public void Deconstruct(out string? customerId, out string? programInstanceId, out string? contentIdentifier, out Dictionary<string, string> extensionData)
    {
        customerId = CustomerId;
        programInstanceId = ProgramInstanceId;
        contentIdentifier = ContentIdentifier;
        extensionData = ExtensionData;
    }
}
