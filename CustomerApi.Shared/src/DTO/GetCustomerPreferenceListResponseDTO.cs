namespace CustomerApi.Shared.DTO
{
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    /// <summary>
    /// Defines a response to a <see cref="GetCustomerPreferenceListRequestDTO"/> containing the list of available preferences.
    /// </summary>
    public record GetCustomerPreferenceListResponseDTO
    {
        /// <summary>
        /// Gets or sets the list of preferences.
        /// </summary>
        [JsonPropertyName("preferences")]
        public List<CustomerPreferenceDTO> Preferences { get; set; } = new List<CustomerPreferenceDTO>();
    }
}
