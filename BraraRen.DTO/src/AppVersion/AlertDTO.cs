/*
 * Holds an alert's title, message, theme and options; Options starts empty, not null.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.AppVersion
{
    public record AlertDTO
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public AlertThemeDTO Theme { get; set; }
        public List<AlertOptionDTO> Options { get; set; } = new List<AlertOptionDTO>();
    }
}
