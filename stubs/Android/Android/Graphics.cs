// Stand-in for Android.Graphics (Bitmap, BitmapFactory, Matrix, Color) and Android.Media.ExifInterface,
// done with SkiaSharp: decoding a stream, scaling, drawing through a rotation matrix (the result placed
// at the origin, as Android's createBitmap does) and JPEG/PNG/WebP compression; ExifInterface reads a
// photo's orientation tag.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
    public readonly struct Color
    {
        private readonly int _argb;

        public Color(int argb) => _argb = argb;

        public byte A => (byte)(_argb >> 24);
        public byte R => (byte)(_argb >> 16);
        public byte G => (byte)(_argb >> 8);
        public byte B => (byte)_argb;

        public static Color Rgb(int red, int green, int blue) => Argb(255, red, green, blue);

        public static Color Argb(int alpha, int red, int green, int blue) =>
            new((alpha & 0xff) << 24 | (red & 0xff) << 16 | (green & 0xff) << 8 | (blue & 0xff));

        public int ToArgb() => _argb;

        public static explicit operator int(Color color) => color._argb;

        public override string ToString() => $"#{(uint)_argb:X8}";
    }

    public sealed class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value { get; private set; } = SKMatrix.Identity;

        public bool PreRotate(float degrees)
        {
            Value = Value.PreConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        private Bitmap(SKBitmap bitmap) => Skia = bitmap;

        internal SKBitmap Skia { get; }

        public int Width => Skia.Width;
        public int Height => Skia.Height;

        internal static Bitmap From(SKBitmap bitmap) => bitmap == null ? null : new Bitmap(bitmap);

        public sealed class CompressFormat : Java.Lang.Object
        {
            private CompressFormat(SKEncodedImageFormat format) => Format = format;

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new(SKEncodedImageFormat.Png);
            public static CompressFormat Webp { get; } = new(SKEncodedImageFormat.Webp);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new(src.Skia.Resize(new SKImageInfo(dstWidth, dstHeight, src.Skia.ColorType, src.Skia.AlphaType),
                filter ? SKFilterQuality.High : SKFilterQuality.None));

        /// <summary>The (x, y, width, height) part of the source drawn through the matrix, moved to the origin.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var matrix = m?.Value ?? SKMatrix.Identity;
            var bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), source.Skia.ColorType, source.Skia.AlphaType);
            using var canvas = new SKCanvas(result);
            canvas.Clear(SKColors.Transparent);
            canvas.Translate(-bounds.Left, -bounds.Top);
            canvas.Concat(ref matrix);
            using var paint = new SKPaint { FilterQuality = filter ? SKFilterQuality.High : SKFilterQuality.None, IsAntialias = filter };
            canvas.DrawBitmap(source.Skia, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), paint);
            return new Bitmap(result);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var image = SKImage.FromBitmap(Skia);
            using var data = image.Encode(format.Format, quality);
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) =>
            Task.Run(() => Compress(format, quality, stream));

        protected override void Dispose(bool disposing)
        {
            if (disposing) Skia.Dispose();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>The decoded image, or null when the stream holds none; the stream is read, not closed.</summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            using var copy = new MemoryStream();
            stream.CopyTo(copy);
            return Bitmap.From(SKBitmap.Decode(copy.ToArray()));
        }

        public static Task<Bitmap> DecodeStreamAsync(Stream stream) => Task.Run(() => DecodeStream(stream));

        /// <summary>The app's drawable resources are not part of this build: nothing decodes (null).</summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => null;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}

namespace Android.Media
{
    public sealed class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        private readonly string _orientation;

        public ExifInterface(string filename)
        {
            using var codec = SKCodec.Create(filename) ?? throw new IOException($"{filename} is not an image");
            // A photo with no orientation tag gives "1" here, because Skia reports top-left, where
            // Android's ExifInterface gives null.
            _orientation = ((int)codec.EncodedOrigin).ToString();
        }

        /// <summary>
        /// Only the orientation tag is read in this stub, and every other tag gives null, unlike
        /// Android's ExifInterface, which reads the photo's other EXIF tags.
        /// </summary>
        public string GetAttribute(string tag) => tag == TagOrientation ? _orientation : null;
    }
}
