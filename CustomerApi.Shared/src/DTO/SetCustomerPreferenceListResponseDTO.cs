namespace CustomerApi.Shared.DTO
{
    using System.Text.Json.Serialization;

    /// <summary>
    /// Defines a response to a <see cref="SetCustomerPreferenceListRequestDTO"/> containing the list of preferences.
    /// </summary>
    public record SetCustomerPreferenceListResponseDTO : GetCustomerPreferenceListResponseDTO
    {
    }
}
