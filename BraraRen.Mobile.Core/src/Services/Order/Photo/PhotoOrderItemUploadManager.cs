/*
 * Sends order-item images to the API as one multipart POST. The first part is a JSON part holding
 * the order and store ids, followed by one part per image stream. The whole body is wrapped in
 * ProgressableStreamContent so the caller's callback sees progress in 4096-byte steps. The upload
 * method returns true without sending anything for an empty list, returns true on HTTP 200, and
 * throws on any other status. The extension method wraps a single stream in a one-item list and
 * calls the same upload.
 */
using BraraRen.DTO.Order;
using BraraRen.Mobile.Core.Api.Support;
using BraraRen.Mobile.Core.Services.Order.Photo.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Order.Photo
{
    /// <summary>
    /// ImageIdentifier becomes the file name of the image's form part, and ImageStream must be
    /// seekable because the upload rewinds it.
    /// </summary>
    public record PhotoScriptImageForUpload(string ImageIdentifier, System.IO.MemoryStream ImageStream);


    public class PhotoOrderItemUploadManager : ServiceBase<PhotoOrderItemUploadManager>, IPhotoOrderItemUploadManager
    {
        private const string UploadEndpointPath = "upload-order-item-image";
        /// <summary>
        /// This is the read size used by ProgressableStreamContent, so at most one progress
        /// callback fires per 4096 bytes.
        /// </summary>
        private const uint BufferSize = 4096;

        /// <summary>
        /// Lazy defers resolving the HTTP client until MobileHttpClient is first read.
        /// </summary>
        private readonly Lazy<MobileHttpClient> _mobileHttpClient;

        public MobileHttpClient MobileHttpClient => _mobileHttpClient.Value;

        public PhotoOrderItemUploadManager(Lazy<Serilog.ILogger> loggerFactory, Lazy<MobileHttpClient> mobileHttpClient)
            : base(loggerFactory)
        {
            _mobileHttpClient = mobileHttpClient;
        }

        /// <summary>
        /// Uploads a number images for a specific order to the API endpoint
        /// </summary>
        /// <param name="order">Order to upload images to</param>
        /// <param name="images">Collection of script images to upload</param>
        /// <param name="onProgress">Action to performs to report upload progress</param>
        /// <param name="canceller">Thread Cancellation token</param>
        /// <returns>A boolean true or false if the request was successful</returns>
        public async Task<bool> UploadImagesForOrder(MobileOrder order, List<PhotoScriptImageForUpload> images,
            Action<long, long> onProgress = null, CancellationToken canceller = new CancellationToken())
        {
            // An empty list skips the request entirely and counts as success.
            if (images.Any() == false)
            {
                return true;
            }

            // Disposing the multipart content at the end of the method also disposes its
            // StreamContent parts and, through them, the caller's image streams.
            using var content = new MultipartFormDataContent();
            var orderContext = new PhotoOrderItemContextDTO
            {
                OrderId = order.OrderId,
                StoreId = order.StoreId
            };
            var jsonContext = JsonSerializer.Serialize(orderContext);
            // The JSON context is the first part, named "data" with file name "data.json".
            content.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(jsonContext)), "data", "data.json");

            foreach (var image in images)
            {
                // Rewinding matters because a stream that was just written to sits at its end and
                // would otherwise upload as an empty part.
                image.ImageStream.Seek(0, System.IO.SeekOrigin.Begin);
                // All image parts share the form name "image" and are told apart by their file
                // name.
                content.Add(new StreamContent(image.ImageStream), "image", image.ImageIdentifier);
            }

            // The wrapper lambda lets a null onProgress pass through harmlessly; total comes from
            // the multipart Content-Length, or 0 if unknown.
            using var progressContent = new ProgressableStreamContent(content, BufferSize, (sent, total) =>
            {
                if (onProgress != null)
                {
                    onProgress(sent, total);
                }
            });
            // The URL is built by plain string joining of the base address, a slash and the
            // endpoint path.
            var path = $"{MobileHttpClient.BaseAddress}/{UploadEndpointPath}";
            var request = new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = progressContent
            };
            request.Headers.Add("Authorization", "Bearer");

            var response = await MobileHttpClient.SendAsync(request, canceller);
            // Only exactly 200 counts as success, so 201 or 204 also throw here.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception($"Failed upload response status code: {response.StatusCode}.");
            }

            // Failures surface as exceptions, so this method never returns false.
            return true;
        }
    }

    public static class PhotoOrderItemUploadManagerExtensions
    {
        /// <summary>
        /// Uploads one image by wrapping it in a single-item list, passing progress and
        /// cancellation through unchanged.
        /// </summary>
        public static Task<bool> UploadImageForOrder(this IPhotoOrderItemUploadManager uploadManager, 
            MobileOrder order, 
            string identifier, 
            System.IO.MemoryStream image, 
            Action<long, long> onProgress = null,
            CancellationToken canceller = new CancellationToken())
        {
            return uploadManager.UploadImagesForOrder(
                order,
                new List<PhotoScriptImageForUpload>
                {
                    new PhotoScriptImageForUpload(identifier, image)
                },
                onProgress,
                canceller
            );
        }
    }
}
