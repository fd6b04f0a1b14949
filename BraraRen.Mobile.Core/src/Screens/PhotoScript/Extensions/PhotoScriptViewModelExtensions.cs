/*
 * Turns a camera capture or gallery pick into a resized, compressed in-memory image for a
 * photo-script view model, and records timings into a PhotoScriptTiming along the way.
 * TryTakePhoto chooses the source and shows a loading overlay. It then hands the file to
 * ResizeAndCompress, which uses the shared static Quality and MaxDimension settings. After
 * uploading, the caller calls FinaliseAndLogIfDevelopmentBuild to stamp the end time and, in
 * development builds, show a timing toast. The overlay is not hidden on success, so the caller has
 * to hide it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.PhotoScript.Models;
using BraraRen.Mobile.Core.Services.ImageResize;
using Sentry;
using Xamarin.Essentials;

namespace BraraRen.Mobile.Core.Screens.PhotoScript.Extensions
{
    public static class PhotoScriptViewModelExtensions
    {
        /// <summary>
        /// Returns the compressed stream, or null when no file comes back or an exception is
        /// caught. Permission and unsupported-feature errors each get their own alert. Any other
        /// error is reported to Sentry, hides the overlay and shows a generic alert.
        /// </summary>
        public static async Task<MemoryStream> TryTakePhoto(this IPhotoScriptViewModel vm, PhotoScriptTiming timing)
        {
            try
            {
                // A device whose model string is exactly "x86_64" is treated as an emulator. Like
                // a device without capture support, it picks an existing photo instead of using
                // the camera.
                var isEmulator = vm.DeviceInfo.Model == "x86_64";
                var mediaCaptureSupported = vm.MediaPicker.IsCaptureSupported;

                FileResult result;
                if (!isEmulator && mediaCaptureSupported)
                {
                    result = await vm.MediaPicker.CapturePhotoAsync();
                }
                else
                {
                    result = await vm.MediaPicker.PickPhotoAsync();
                }

                // The start time is taken after the picker returns, so time spent in the camera or
                // gallery UI is not part of TotalDuration. Quality and MaxDimension are copied
                // here so the logged values match the settings used for this image.
                timing.StartTime = DateTimeOffset.Now;
                timing.Quality = Quality;
                timing.MaxDimension = MaxDimension;
                await Task.Delay(TimeSpan.FromSeconds(0.1));

                // A null result or null file name skips the upload and falls through to the final
                // return of null.
                if (result?.FileName != null)
                {
                    try
                    {
                        // If the overlay fails to show, the failure is logged as a warning and the
                        // upload still goes ahead.
                        AiForms.Dialogs.Loading.Instance.Show("Uploading your paper script...", false);
                    }
                    catch (Exception ex)
                    {
                        SentrySdk.CaptureEvent(new SentryEvent(ex)
                                               {
                                                   Level = SentryLevel.Warning,
                                                   Message = "Take Photo Show Loading Failed"
                                               });
                    }

                    var stream = File.OpenRead(result.FullPath);

                    // Lengths are read after compression. For example, a 2,097,152-byte photo is
                    // recorded as OriginalSize 2097152 and later logged as 2,048kb.
                    var (compressedStream, resizeCompressTiming) = await ResizeAndCompress(stream, result.FullPath, vm.ImageResizeService, MaxDimension);
                    timing.OriginalSize = stream.Length;
                    timing.ResizeAndCompressTime = resizeCompressTiming;
                    timing.Size = compressedStream.Length;

                    return compressedStream;
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // DialogService may be null; the fallback to a completed task keeps the await
                // valid and simply skips the alert.
                await (vm.DialogService?.DisplayNativeAlertAsync("Couldn't access camera", "It looks like your device doesn't support this feature.", "Ok") ?? Task.CompletedTask);
            }
            catch (PermissionException pEx)
            {
                // With no dialog service the answer defaults to false, so the settings screen is
                // not opened.
                var goToSettings = await (vm.DialogService?.DisplayNativeAlertAsync(
                    "Couldn't access camera",
                    "We don't have permission to access your camera. Please grant permissions if you want to use this feature.",
                    "Go to Settings",
                    "Not right now") ?? Task.FromResult(false));

                if (goToSettings)
                {
                    vm.AppInfo?.ShowSettingsUI();
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureEvent(new SentryEvent(ex){Level = SentryLevel.Warning});
                try
                {
                    AiForms.Dialogs.Loading.Instance.Hide();
                }
                catch (Exception)
                {
                }
                await (vm.DialogService?.DisplayNativeAlertAsync("Something went wrong!", "Please try again later.", "Ok") ?? Task.CompletedTask);
            }

            return null;
        }

        /// <summary>
        /// Shared by every caller of these extensions, so changing it affects all later
        /// compressions, including those made directly through ResizeAndCompress.
        /// </summary>
        public static int Quality { get; set; } = 50;

        public static int MaxDimension { get; set; } = 1680;

        /// <summary>
        /// Only the size limit is a parameter; the quality always comes from the static Quality
        /// property. The returned timing covers only the resizer call.
        /// </summary>
        public static async Task<(MemoryStream, ResizeAndCompressTiming)> ResizeAndCompress(this Stream s, string filePath, IImageResizeService resizer, int maxDimension = 1680)
        {
            var resizeCompressTiming = new ResizeAndCompressTiming { StartTime = DateTimeOffset.Now };
            var compressedStream = await resizer.GetImageAsByteAsync(s, filePath, maxDimension, Quality);
            // Rewound so the caller reads the compressed data from its first byte rather than from
            // wherever the resizer left the position.
            compressedStream!.Position = 0;
            resizeCompressTiming.EndTime = DateTimeOffset.Now;
            return (compressedStream, resizeCompressTiming);
        }

        /// <summary>
        /// EndTime is set in every build, so TotalDuration is valid even when nothing is shown. The
        /// toast lists each stage, with byte sizes divided by 1024 and rounded to whole kilobytes.
        /// </summary>
        public static void FinaliseAndLogIfDevelopmentBuild(this PhotoScriptTiming timing)
        {
            timing.EndTime = DateTimeOffset.Now;

            if (!App.IsDevelopmentBuild)
            {
                return;
            }

            ($"Photo script: {timing.TotalDuration.TotalMilliseconds:N0}ms (Quality: {timing.Quality}, MaxDim: {timing.MaxDimension}) \r\n"
                + $"- Resize/Compress Image: {timing.ResizeAndCompressTime.TotalDuration.TotalMilliseconds:N0}ms ({timing.OriginalSize/1024d:N0}kb -> {timing.Size/1024d:N0}kb)\r\n"
                + $"- Resize/Compress Thumbnail: {timing.ResizeAndCompressThumbnailTime.TotalDuration.TotalMilliseconds:N0}ms ({timing.ThumbnailSize/1024d:N0}kb)\r\n"
                + $"- Cache: {timing.CacheTime.TotalMilliseconds:N0}ms\r\n"
                + $"- Upload: {timing.UploadTime.TotalMilliseconds:N0}ms")
                .TryShowToast(TimeSpan.FromSeconds(5));
        }
    }
}
