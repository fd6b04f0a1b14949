/*
 * Inherits every member of the customer activation request record and adds none.
 */
using CustomerApi.Shared.DTO.ActiveScriptList;
using System.Dynamic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.ActiveScriptList
{
    public record ActivateAslRequestDTO : ActivateCustomerAslRequestDTO
    {
    }
}
