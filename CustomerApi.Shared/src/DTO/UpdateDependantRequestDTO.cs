using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO
{
    /// <summary>
    /// Request data for update dependant
    /// </summary>
    public class UpdateDependantRequestDTO
    {
        /// <summary>
        /// The dependant identifier
        /// </summary>
        [JsonPropertyName("dependant_id")]
        public string? DependantId { get; set; }

        /// <summary>
        /// Dependant's email
        /// </summary>
        [JsonPropertyName("email")]
        public string? Email { get; set; }

        /// <summary>
        /// Dependant's gender
        /// </summary>
        [JsonPropertyName("gender")]
        public string? Gender { get; set; }

        /// <summary>
        /// Dependant's given name
        /// </summary>
        [JsonPropertyName("given_name")]
        public string? GivenName { get; set; }

        /// <summary>
        /// Dependant's phone number
        /// </summary>
        [JsonPropertyName("phone")]
        public string? Phone { get; set; }

        /// <summary>
        /// Prefer generic substitution
        /// </summary>
        [JsonPropertyName("prefer_generic_substitution")]
        public bool PreferGenericSubstitution { get; set; } = false;

        /// <summary>
        /// Dependant's surname
        /// </summary>
        [JsonPropertyName("surname")]
        public string? Surname { get; set; }
    }
}
