/*
 * Holds the text to encode and the render options, typed by the output type T.
 */
namespace BraraRen.Mobile.Core.Services.QRRender.Models
{
	public record RenderQRRequest<T>(string Input, RenderQROptions Options);
}
