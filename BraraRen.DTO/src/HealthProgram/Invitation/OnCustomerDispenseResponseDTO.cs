/*
 * Carries the outcome string for a customer dispense reply.
 */
using System.Text.Json.Serialization;

namespace BraraRen.DTO.HealthProgram.Invitation
{
    public record OnCustomerDispenseResponseDTO
    {
        public string Outcome { get; set; }
    }
}
