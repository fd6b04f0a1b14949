/*
 * Treats opaque black as a QR "on" value and opaque white as "off", comparing ImageSharp colours
 * exactly after converting them to Vector4 RGBA components.
 */
using System.Numerics;

using SixLabors.ImageSharp;

namespace BraraRen.Mobile.Core.Extensions
{
    public static class ColorExtensions
    {

        public static Vector4 On = new Vector4(0, 0, 0, 1f);
        public static Vector4 Off = new Vector4(1f, 1f, 1f, 1f);

         
        public static bool IsQROn(this Vector4 v) 
            => v == On;

        public static bool IsQROff(this Vector4 v) 
            => v == Off;

        public static Vector4 ToVector4(this SixLabors.ImageSharp.Color c)
            => (Vector4) c;


    }
}
