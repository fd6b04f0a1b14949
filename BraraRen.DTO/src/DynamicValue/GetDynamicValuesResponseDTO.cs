/*
 * Dynamic values as a string-to-string map, which starts empty rather than null.
 */
using System.Collections.Generic;
using BraraRen.DTO.Base;

namespace BraraRen.DTO.DynamicValue
{
    public record GetDynamicValuesResponseDTO
    {
        public Dictionary<string,string> Values { get; set; } = new Dictionary<string, string>();
    }
}
