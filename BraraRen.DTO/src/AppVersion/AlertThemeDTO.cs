/*
 * Carries an alert's text and background colours as plain strings.
 */
namespace BraraRen.DTO.AppVersion
{
    public record AlertThemeDTO
    {
        public string TextColour { get; set; }
        public string BackgroundColour { get; set; }
    }
}
