/*
 * Turns a request's input string into a PNG QR code and returns it as a byte array or a stream.
 * RenderQR converts the On and Off colours into opaque RGBA byte arrays. GetQRBytes then encodes
 * the text with QRCoder and draws it as PNG bytes. The result is wrapped in a MemoryStream and
 * returned in the shape T asks for.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Services.QRRender.Models;
using QRCoder;
using Serilog;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Services.QRRender
{
    public class QRRenderService : ServiceBase<QRRenderService>, IQRRenderService
    {
        public QRRenderService(Lazy<ILogger> loggerFactory) : base(loggerFactory) { }

        /// <summary>
        /// Supported T are byte[] and Stream, matched by exact type. Any other T, including
        /// a Stream subclass, gets a default result.
        /// </summary>
        public async Task<RenderQRResponse<T>> RenderQR<T>(RenderQRRequest<T> request)
        {
            var bpp = request.Options.BPP;
            
            var on = request.Options.ColourPreferences.On;
            var off = request.Options.ColourPreferences.Off;
            // Xamarin.Forms.Color channels run from 0 to 1, so multiplying by 255 gives a byte
            // value; a channel of 0.5 becomes 127 after the cast truncates 127.5. Alpha is fixed
            // at 255, so both colours are fully opaque.
            var onBytes = new byte[] {
                (byte) (on.R * 255),
                (byte) (on.G * 255),
                (byte) (on.B * 255),
                (byte) 255
            };
            var offBytes = new byte[] {
                (byte) (off.R * 255),
                (byte) (off.G * 255),
                (byte) (off.B * 255),
                (byte) 255
            };
            var ms = new MemoryStream(GetQRBytes(request.Input, bpp, onBytes, offBytes));
            ms.Seek(0, SeekOrigin.Begin);
            if (typeof(T) == typeof(byte[]))
                return new RenderQRResponse<T>(request, (T)(object)ms.ToArray());
            if (typeof(T) == typeof(Stream))
                return new RenderQRResponse<T>(request, (T)(object)ms);

            return new RenderQRResponse<T>(request, default);
        }

        private byte[] GetQRBytes(string input, int bpp, byte[] on, byte[] off)
        {
            var generator = new QRCodeGenerator();
            // ECC level Q lets roughly a quarter of the symbol be damaged and still decode. With
            // forceUtf8 false, QRCoder uses ISO-8859-1 when the text fits it and UTF-8 otherwise.
            var data = generator.CreateQrCode(input, QRCodeGenerator.ECCLevel.Q, forceUtf8: false);
            var renderer = new PngByteQRCode(data);
            // bpp is passed as pixels per module, so each QR module becomes a bpp-by-bpp square in
            // the PNG.
            return renderer.GetGraphic(bpp, on, off);
        }

        /// <summary>
        /// On colours the dark modules and Off colours the light ones.
        /// </summary>
        public record ColourPreferences(Xamarin.Forms.Color On, Xamarin.Forms.Color Off);
    }
}
