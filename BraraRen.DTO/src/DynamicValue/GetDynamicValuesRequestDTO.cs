/*
 * Empty request record for fetching dynamic values; it has no fields.
 */
using BraraRen.DTO.Base;

namespace BraraRen.DTO.DynamicValue
{
    public record GetDynamicValuesRequestDTO
    {
    }
}
