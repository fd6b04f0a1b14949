/*
 * Extends the customer list response record with one settable boolean, MissingConsent, which
 * defaults to false.
 */
using CustomerApi.Shared.DTO.ActiveScriptList;
using System.Dynamic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.ActiveScriptList
{
    public record GetAslResponseDTO : GetCustomerAslResponseDTO
    {
        public bool MissingConsent { get; set; }
    }
}
