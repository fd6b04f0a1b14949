using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.Trusted
{
    /// <summary>
    /// User feedback
    /// </summary>
    #nullable disable
    public record UserFeedbackDTO
    {
        /// <summary>
        /// Application identifier
        /// </summary>
        [JsonPropertyName("app_identifier")]
        public string AppIdentifier { get; set; }

        /// <summary>
        /// Application's platform
        /// </summary>
        [JsonPropertyName("app_platform")]
        public string AppPlatform { get; set; }

        /// <summary>
        /// Applications version
        /// </summary>
        [JsonPropertyName("app_version")]
        public string AppVersion { get; set; }

        /// <summary>
        /// Can contact user in the future
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("can_contact")]
        public bool? CanContact { get; set; }

        /// <summary>
        /// User feedback
        /// </summary>
        [JsonPropertyName("comments")]
        public string Comments { get; set; }

        /// <summary>
        /// Device identifier
        /// </summary>
        [JsonPropertyName("device_identifier")]
        public string DeviceIdentifier { get; set; }

        /// <summary>
        /// Device's model
        /// </summary>
        [JsonPropertyName("device_model")]
        public string DeviceModel { get; set; }
        
        /// <summary>
        /// Device's operating system version
        /// </summary>
        [JsonPropertyName("device_os_version")]
        public string DeviceOsVersion { get; set; }

        /// <summary>
        /// User's email
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("email")]
        public string Email { get; set; }

        /// <summary>
        /// User's given name
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("given_name")]
        public string GivenName { get; set; }

        /// <summary>
        /// User's phone number
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// User's surname
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        [JsonPropertyName("surname")]
        public string Surname { get; set; }

        /// <summary>
        /// User's account identifier
        /// </summary>
        [JsonPropertyName("user_account_identifier")]
        public string UserAccountIdentifier { get; set; }
    }
    #nullable enable
}
