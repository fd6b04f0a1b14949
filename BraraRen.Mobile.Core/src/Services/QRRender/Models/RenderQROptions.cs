/*
 * Carries QR rendering settings; QRRenderService reads only BPP and ColourPreferences.
 */
namespace BraraRen.Mobile.Core.Services.QRRender.Models
{
    public record RenderQROptions(int BPP, bool IncludeQuietZone, bool Monochrome, QRRenderService.ColourPreferences ColourPreferences);
}
