namespace BraraRen.DTO.HealthProgram;

/// <summary>
/// Represents a DTO that has a customer ID. This does not define whether it is required.
/// </summary>
public interface IHaveCustomerId
{
    /// <summary>
    /// Gets or sets the customer ID. This may be required.
    /// </summary>
    public string CustomerId { get; set; }
}
