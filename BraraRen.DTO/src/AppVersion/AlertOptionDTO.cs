/*
 * Describes one alert option: its label, kind and a URL string.
 */
namespace BraraRen.DTO.AppVersion
{
    public record AlertOptionDTO
    {
        public string Text { get; set; }
        public AlertOptionKind Kind { get; set; }
        public string Url { get; set; }
    }
}
