namespace CustomerApi.Shared.DTO
{
    using System.Text.Json.Serialization;

    /// <summary>
    /// Defines a customer attribute
    /// </summary>
    public class CustomerAttributeDTO
    {
    }

    /// <summary>
    /// Defines the customer medication settings
    /// </summary>
    public class CustomerMedicationSettingsDTO
    {
    }

    /// <summary>
    /// Defines the customer consent settings; the JSON name is the one KnownConsentSettingName
    /// gives.
    /// </summary>
    public class CustomerConsentSettingsDTO
    {
        [JsonPropertyName(KnownConsentSettingName.ConsentsToRewardsPlusMarketing)]
        public bool ConsentsToRewardsPlusMarketing { get; set; }
    }

    /// <summary>
    /// Represents a request for the customer consent settings
    /// </summary>
    public class GetCustomerConsentSettingsRequestDTO
    {
    }

    /// <summary>
    /// Represents a request to set the customer consent settings
    /// </summary>
    public class SetCustomerConsentSettingsRequestDTO
    {
    }

    /// <summary>
    /// Represents one message between a customer and a store
    /// </summary>
    public class CustomerCommunicationDTO
    {
    }
}

namespace CustomerApi.Shared
{
    /// <summary>
    /// Loyalty program of a CustomerProfileDTO. It sits outside CustomerApi.Shared.DTO so that code
    /// importing both that namespace and BraraRen.DTO.Rewards still finds one CustomerLoyaltyProgramDTO.
    /// </summary>
    public class CustomerLoyaltyProgramDTO
    {
    }
}
