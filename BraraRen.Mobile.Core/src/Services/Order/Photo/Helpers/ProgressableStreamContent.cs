/*
 * Wraps another HttpContent so that, while its bytes are copied into the outgoing request stream,
 * a callback receives the running byte count and the expected total. The constructor copies the
 * inner content's headers onto the wrapper. SerializeToStreamAsync reads the inner content chunk
 * by chunk and reports progress before writing each chunk. Disposing the wrapper also disposes the
 * inner content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace BraraRen.Mobile.Core.Services.Order.Photo.Helpers
{
    class ProgressableStreamContent : HttpContent
    {
        private HttpContent _content;
        private uint _bufferSize;
        private System.Action<long, long> _progress;

        public ProgressableStreamContent(HttpContent content, uint bufferSize, System.Action<long, long> progress)
        {
            _content = content;
            _bufferSize = bufferSize;
            _progress = progress;

            // Copying the inner headers lets the request carry the wrapped content's own headers,
            // such as its Content-Type.
            foreach (var h in content.Headers)
            {
                Headers.Add(h.Key, h.Value);
            }
        }

        protected override Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            return Task.Run((async () =>
            {
                var buffer = new byte[_bufferSize];
                // The total is the inner Content-Length, or 0 when that header has no value; the
                // returned flag is not checked.
                TryComputeLength(out var size);
                var uploaded = 0;
                await using (var sinput = await _content.ReadAsStreamAsync())
                {
                    while (true)
                    {
                        var length = await sinput.ReadAsync(buffer, 0, buffer.Length);
                        if (length <= 0) break;

                        uploaded += length;
                        // Progress is reported after a chunk is read and before it is written, so
                        // with a 4096-byte buffer and a 10000-byte body the calls are (4096,
                        // 10000), (8192, 10000), (10000, 10000).
                        _progress?.Invoke(uploaded, size);

                        await stream.WriteAsync(buffer, 0, length);
                        // Flushing after every chunk pushes each chunk on before the next read.
                        await stream.FlushAsync();
                    }
                }
                await stream.FlushAsync();
            }));
        }

        protected override bool TryComputeLength(out long length)
        {
            // A missing Content-Length becomes 0, and the method still reports the length as
            // known.
            length = _content.Headers.ContentLength.GetValueOrDefault();
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _content.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
