/*
 * Turns an image stream into a size-bounded JPEG MemoryStream positioned at 0. If filePath is
 * blank, it just decodes, scales via GetSizeForMaxDimension and compresses. Otherwise the file's
 * EXIF orientation picks a rotation, and ConvertAndRotate rewinds the stream, decodes, scales,
 * rotates with that matrix and compresses at the given quality.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Media;
using BraraRen.Mobile.Core.Services.ImageResize;

namespace BraraRen.Mobile.Android.Services.ImageResize
{
	public class ImageResizeService : Core.Services.ServiceBase<ImageResizeService>, Core.Services.ImageResize.IImageResizeService
	{
		public ImageResizeService(Lazy<Serilog.ILogger> loggerFactory) : base(loggerFactory)
		{
		}

		public async Task<MemoryStream> GetImageAsByteAsync(Stream imageStream, string filePath, int maxDimension, int quality)
		{
			// Without a file there is no EXIF orientation, so this path never rotates and decodes
			// from the stream's current position.
			if (string.IsNullOrWhiteSpace(filePath))
			{
				var bitmap = await BitmapFactory.DecodeStreamAsync(imageStream);
				(int width, int height) = ((Core.Services.ImageResize.IImageResizeService)this).GetSizeForMaxDimension(bitmap.Width, bitmap.Height, maxDimension);
				bitmap = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
				var stream = new System.IO.MemoryStream();

				await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, quality, stream);
				stream.Position = 0;
				return stream;
			}

			return await ConvertAndRotate(imageStream, maxDimension, quality, GetImageOrientation(filePath));
		}

		private async Task<MemoryStream> ConvertAndRotate(Stream stream, int maxDimension, int quality, ImageOrientation orientation)
		{
			using (Matrix matrix = new Matrix())
			{
				// Pairs share one rotation: 180 for Rotate180/FlipVertical, 90 for
				// Transpose/Rotate90, -90 for Transverse/Rotate270. Any other value leaves the
				// matrix as identity.
				switch (orientation)
				{
					case ImageOrientation.Rotate180:
					case ImageOrientation.FlipVertical:
						{
							matrix.PreRotate(180);
						}
						break;
					case ImageOrientation.Transpose:
						{
							matrix.PreRotate(90);
						}
						break;
					case ImageOrientation.Rotate90:
						{
							matrix.PreRotate(90);
						}
						break;
					case ImageOrientation.Transverse:
						{
							matrix.PreRotate(-90);
						}
						break;
					case ImageOrientation.Rotate270:
						{
							matrix.PreRotate(-90);
						}
						break;
					default:
						break;
				}

				// Rewinding requires a seekable stream and ignores any prior read position.
				stream.Position = 0;
				var unOrientedImage = await BitmapFactory.DecodeStreamAsync(stream);
				(int width, int height) = ((Core.Services.ImageResize.IImageResizeService)this).GetSizeForMaxDimension(unOrientedImage.Width, unOrientedImage.Height, maxDimension);
				unOrientedImage = Bitmap.CreateScaledBitmap(unOrientedImage, width, height, true);
				// The matrix is applied to the already scaled bitmap, so a 90-degree case swaps
				// the scaled width and height.
				var orientedBitmap = Bitmap.CreateBitmap(unOrientedImage, 0, 0, unOrientedImage.Width, unOrientedImage.Height, matrix, filter: true);
				var outStream = new System.IO.MemoryStream();
				int Quality = quality;
				await orientedBitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, Quality, outStream);
				outStream.Position = 0;
				return await Task.FromResult(outStream);
			}
		}

		private ImageOrientation GetImageOrientation(string filename)
		{
			ExifInterface exif = new ExifInterface(filename);
			string orientation = exif.GetAttribute(ExifInterface.TagOrientation);
			// Enum.Parse takes the tag's digit string as the underlying value, so "8" maps to
			// Rotate270. A digit like "9" parses to an unnamed value, which hits the default case
			// and gets no rotation.
			ImageOrientation result = string.IsNullOrEmpty(orientation) ? ImageOrientation.Undefined : (ImageOrientation)Enum.Parse(typeof(ImageOrientation), orientation);
			exif.Dispose();
			return result;
		}
	}
}
