/*
 * Scales a width and height down in proportion so the larger side fits a maximum, and leaves
 * images that already fit unchanged.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.ImageResize
{
    public static class IImageResizeExtensions
    {
        public static (int width, int height) GetSizeForMaxDimension(
            this IImageResizeService imageResizeService,
            int width,
            int height,
            int maxDimension
        )
        {
            var largest = Math.Max(width, height);

            var scale = maxDimension / (double)largest;

            // Only shrinks and truncates: 4000x3000 with max 1000 gives scale 0.25 and 1000x750.
            if (scale < 1.0d)
            {
                width = (int)(width * scale);
                height = (int)(height * scale);
            }

            return (width, height);
        }
    }
}
