/*
 * Mutable records that collect per-stage timings and sizes for one photo-script capture and
 * upload. The capture extensions fill them in, and so does the code that uploads.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace BraraRen.Mobile.Core.Screens.PhotoScript.Models
{
    public record PhotoScriptTiming
    {
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset EndTime { get; set; }

        /// <summary>
        /// Byte counts stored as doubles; the development log divides them by 1024 to show
        /// kilobytes.
        /// </summary>
        public double OriginalSize { get; set; }
        public double Size { get; set; }
        public double ThumbnailSize { get; set; }

        public ResizeAndCompressTiming ResizeAndCompressTime { get; set; }
        public ResizeAndCompressTiming ResizeAndCompressThumbnailTime { get; set; }

        public TimeSpan CacheTime { get; set; }
        public TimeSpan UploadTime { get; set; }

        /// <summary>
        /// Computed on each read, so it is meaningful only once both StartTime and EndTime have
        /// been set.
        /// </summary>
        public TimeSpan TotalDuration => EndTime-StartTime;

        public int Quality { get; set; }
        public int MaxDimension { get; set; }
    }

    public record ResizeAndCompressTiming
    {
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset EndTime { get; set; }

        public TimeSpan TotalDuration => EndTime - StartTime;
    }
}
