namespace CustomerApi.Shared.DTO
{
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    /// <summary>
    /// Defines a request to set the list of preferences for a client.
    /// </summary>
    public record SetCustomerPreferenceListRequestDTO
    {
        /// <summary>
        /// Gets or sets the list of preferences.
        /// </summary>
        [JsonPropertyName("preferences")]
        public List<CustomerPreferenceDTO> Preferences { get; set; } = new List<CustomerPreferenceDTO>();
    }
}
