/*
 * Uploads an order's photo-script images, reporting progress through an optional two-long
 * callback.
 */
namespace BraraRen.Mobile.Core.Services.Order.Photo
{
	public interface IPhotoOrderItemUploadManager
	{
		Task<bool> UploadImagesForOrder(
			MobileOrder order,
			List<PhotoScriptImageForUpload> images,
			Action<long, long> onProgress = null,
			CancellationToken canceller = default
		);
	}
}
