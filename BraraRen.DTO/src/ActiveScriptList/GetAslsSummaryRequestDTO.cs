/*
 * Summary request record that declares no members and no base, so instances of this exact type
 * compare equal.
 */
using System.Dynamic;
using System.Text.Json.Serialization;

namespace BraraRen.DTO.ActiveScriptList
{
    public record GetAslsSummaryRequestDTO
    {
    }
}
