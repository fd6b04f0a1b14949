namespace BraraRen.Mobile.Core.Services.ImageResize
{
	/// <summary>
	/// This method is, probably, very slow.
	/// </summary>
	public interface IImageResizeService
	{
		/// <summary>
		/// Resizes the supplied image, and returns the outputted image.
		/// Loads the image from the supplied stream.
		/// </summary>
		/// <param name="imageStream">Image to load, given as stream</param>
		/// <param name="filePath">The supplied image file on disk. Only required for specific operations (eg, EXIF evaluation). May be empty.</param>
		/// <param name="maxDimension">Maximal dimension of the output image.</param>
		/// <param name="quality">How hard to compress the image to meet the above spec</param>
		Task<MemoryStream> GetImageAsByteAsync(Stream imageStream, string filePath, int maxDimension, int quality);
	}
}
