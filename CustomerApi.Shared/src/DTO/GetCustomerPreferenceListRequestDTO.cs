namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Defines a request to get a list of preferences for a client.
    /// </summary>
    /// <remarks>
    /// Currently this request takes no parameters, just the calling user.
    /// </remarks>
    public record GetCustomerPreferenceListRequestDTO
    {
    }
}
