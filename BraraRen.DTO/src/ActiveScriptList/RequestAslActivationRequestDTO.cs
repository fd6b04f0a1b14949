/*
 * Inherits the customer activation-request record for requesting activation and declares no
 * additional members.
 */
using System.Dynamic;
using System.Text.Json.Serialization;
using CustomerApi.Shared.DTO.ActiveScriptList;

namespace BraraRen.DTO.ActiveScriptList
{
    public record RequestAslActivationRequestDTO : RequestCustomerAslActivationRequestDTO
    {
        
    }
}
