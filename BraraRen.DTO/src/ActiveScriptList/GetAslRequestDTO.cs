/*
 * Derives from the customer list request record without adding any members.
 */
using CustomerApi.Shared.DTO.ActiveScriptList;
using System.Dynamic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.ActiveScriptList
{
    public record GetAslRequestDTO : GetCustomerAslRequestDTO
    {

    }
}
