#nullable disable


namespace CustomerApi.Shared.DTO.ActiveScriptList;

/// <summary>
/// Selects by ASL ID; cancelling an activation request selects by customer ID.
/// </summary>
public record DeactivateCustomerAslRequestDTO
{
    /// <summary>
    /// The ID of the ASL that is to be processed.
    /// </summary>
    public string AslId { get; set; }
}
