using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record HealthProgramProgress:ExtensionItemBase
{
    /// <summary>
    /// This is for the "total number of invitations" available to the customer. This value is calculated
    /// from the contracts on the criteria of the program -- which determine the available content --
    /// and the possible states too.
    /// The HPCC will set this value.
    /// </summary>
    public int TotalItems { get; set; }

    /// <summary>
    /// This is for the number of invitations that have reached outcome. It is the numerator to be divided
    /// by the total. This is updated by the inbound contract notification messages on the customers
    /// event topic.
    /// </summary>
    public int CompletedItems { get; set; }

    /// <summary>
    /// A zero total is treated as one to avoid dividing by zero, so 0 of 0 gives 0.0, and 3 of 4
    /// gives 0.75, a fraction rather than a percent.
    /// </summary>
    public double PercentComplete => (double)CompletedItems / (TotalItems == 0 ? 1 : TotalItems);
}
