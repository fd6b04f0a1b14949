using BraraRen.Mobile.Core.Services.QRRender.Models;

namespace BraraRen.Mobile.Core.Services.QRRender
{
	/// <summary>
	/// Exposes simple access to a task that will render a QR code from a specification we've got for the rest of the app to use
	///
	/// Any qr-code rendering will not reserve threads in the async task pool - instead, the task is executed by a dedicated
	/// task scheduler with fixed workers.
	///
	/// This is to stop the QR code renderings from potentially blocking the rest of the app.
	/// </summary>
	public interface IQRRenderService
	{
		/// <summary>
		/// The type parameter passes from the request through to the response unchanged.
		/// </summary>
		Task<RenderQRResponse<T>> RenderQR<T>(RenderQRRequest<T> request);
	}
}
