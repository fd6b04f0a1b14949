/*
 * Pairs a QR render request with its rendered output of type T.
 */
namespace BraraRen.Mobile.Core.Services.QRRender.Models
{
	public record RenderQRResponse<T>(RenderQRRequest<T> Input, T Output);
}
