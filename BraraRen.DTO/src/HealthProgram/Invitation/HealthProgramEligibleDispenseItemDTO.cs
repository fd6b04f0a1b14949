/*
 * Identifies an item by its source and identifier, with a description.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.HealthProgram.Invitation
{
    public record HealthProgramEligibleDispenseItemDTO
    {
        public string Source { get; set; }
        public string Identifier { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Left out of JSON; Source "A" and Identifier "7" give "A-7".
        /// </summary>
        [JsonIgnore]
        public string Key => $"{Source}-{Identifier}";
    }
}
