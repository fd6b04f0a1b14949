using System;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.HealthProgram.Invitation
{
    public record OnCustomerDispenseRequestDTO
    {
        /// <summary>
        /// These snake_case names fix the wire format, so renaming the C# properties leaves the
        /// JSON unchanged.
        /// </summary>
        [JsonPropertyName("customer_id")] public string CustomerId { get; set; }
        /// <summary>
        /// The dispensed item the notice is about; its Key is not sent, so only Source, Identifier
        /// and Description travel.
        /// </summary>
        [JsonPropertyName("dispense_item")] public HealthProgramEligibleDispenseItemDTO DispenseItem { get; set; }

        /// <summary>
        /// For outcomes that are listed as 'on or after' the value at invitation can be the significant time, on the
        /// off chance the customer gets the drug filled on offer right away, in which case the 'not before'
        /// date doesn't apply. This is because the 'not before' is set at *invitation* time. It's nobodies business
        /// to worry about what activity occurred before (or after) that moment.
        /// The "DotNet4" CustomerAPI csharp generator treats Value Objects as value types, set at outgoing http
        /// serialization time, whereas for incoming http requests the csharp generator is designed to treat Value Objects
        /// as reference types. So the bottom line here is that it's more ergonomic to use reference types at the HealthProgram level so the value type stuff all happens at the CustomerAPI serialization layer.
        /// </summary>
        [JsonPropertyName("as_at")] public DateTimeOffset? AsAt { get; set; }
    }
}
