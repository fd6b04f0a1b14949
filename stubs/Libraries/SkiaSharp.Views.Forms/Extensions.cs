// Stand-in for SkiaSharp.Views.Forms (not served): the conversion the app calls, a Xamarin.Forms
// Color to a SkiaSharp SKColor (each 0..1 channel scaled to a byte).
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));

        private static byte ToByte(double channel) => (byte)System.Math.Round(System.Math.Clamp(channel, 0, 1) * 255);
    }
}
