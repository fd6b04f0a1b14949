/*
 * Downscales a photo and re-encodes it as JPEG in a MemoryStream rewound to position 0. When a
 * file path is given, GetImageOrientation reads the EXIF orientation tag. ConvertAndRotate then
 * builds a rotation matrix from it, decodes the stream from its start, scales to the size
 * GetSizeForMaxDimension returns, rotates and compresses. Without a path, the image is only scaled
 * and compressed.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Media;

namespace BraraRen.Mobile.Android.Services.ImageResize
{
    public class ImageResizeService : Core.Services.ServiceBase<ImageResizeService>, Core.Services.ImageResize.IImageResizeService
    {
		public ImageResizeService(Lazy<Serilog.ILogger> loggerFactory) : base(loggerFactory)
		{
		}

		public async Task<MemoryStream> GetImageAsByteAsync(Stream imageStream, string filePath, int maxDimension, int quality)
        {
            // With no path there is no EXIF data to read. The stream is decoded from its current
            // position and the result is never rotated.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                var bitmap = await BitmapFactory.DecodeStreamAsync(imageStream);
                var dimensions = ((Core.Services.ImageResize.IImageResizeService)this).GetSizeForMaxDimension(bitmap.Width, bitmap.Height, maxDimension);
                bitmap = Bitmap.CreateScaledBitmap(bitmap, dimensions.width, dimensions.height, true);
				var stream = new MemoryStream();

				await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, quality, stream);
                stream.Position = 0;
                return stream;
            }

            return await ConvertAndRotate(imageStream, maxDimension, quality, GetImageOrientation(filePath));
        }

        private async Task<MemoryStream> ConvertAndRotate(Stream stream, int maxDimension, int quality, ImageOrientation orientation)
        {
			using (var matrix = new Matrix())
            {
                // Rotate180 and FlipVertical get 180 degrees, Transpose and Rotate90 get 90
                // clockwise, and Transverse and Rotate270 get -90. Undefined, Normal and
                // FlipHorizontal keep the identity matrix.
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

				// The stream is rewound before decoding, so it must be seekable. It is read from
				// its start whatever position the caller left.
				stream.Position = 0;
				var unOrientedImage = await BitmapFactory.DecodeStreamAsync(stream);
                var dimensions = ((Core.Services.ImageResize.IImageResizeService)this).GetSizeForMaxDimension(unOrientedImage.Width, unOrientedImage.Height, maxDimension);
                unOrientedImage = Bitmap.CreateScaledBitmap(unOrientedImage, dimensions.width, dimensions.height, true);
				// Scaling happens before rotation, so the maxDimension bound applies to the
				// unrotated width and height. A 90-degree turn then swaps them, for example
				// 400x300 becomes 300x400.
				var orientedBitmap = Bitmap.CreateBitmap(unOrientedImage, 0, 0, unOrientedImage.Width, unOrientedImage.Height, matrix, filter: true);
                var outStream = new MemoryStream();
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
			// The EXIF tag is stored as digits, and Enum.Parse accepts numeric strings. So "6"
			// becomes Rotate90 and "3" becomes Rotate180. An empty or missing tag gives Undefined.
			var result = string.IsNullOrEmpty(orientation) ? ImageOrientation.Undefined : (ImageOrientation)Enum.Parse(typeof(ImageOrientation), orientation);
			exif.Dispose();
            return result;
        }
    }
}
