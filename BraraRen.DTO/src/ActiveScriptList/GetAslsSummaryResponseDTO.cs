/*
 * Inherits the customer summary response record unchanged and adds no members of its own.
 */
using CustomerApi.Shared.DTO.ActiveScriptList;
using System.Dynamic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.ActiveScriptList
{
    public record GetAslsSummaryResponseDTO : GetCustomerAslsSummaryResponseDTO
    {

    }
}
