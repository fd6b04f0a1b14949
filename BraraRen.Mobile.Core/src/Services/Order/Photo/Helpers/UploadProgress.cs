/*
 * Records an upload's progress as a fixed snapshot: the constructor stores the byte counts and
 * works out the percentage once.
 */
namespace BraraRen.Mobile.Core.Services.Order.Photo.Helpers
{
    public class UploadProgress
    {
        public UploadProgress(long bytesTransferred, long? totalBytes)
        {
            BytesTransferred = bytesTransferred;
            TotalBytes = totalBytes;

            // The int cast drops the fraction, so 1 of 3 bytes gives 33.
            if (totalBytes != null)
            {
                // Set only when the total is known, otherwise it stays 0. For example, 1024 of
                // 4096 bytes gives 25.
                ProgressPercentage = (int)(((float)bytesTransferred / (float)totalBytes.Value) * 100);
            }
        }

        public long BytesTransferred { get; private set; }
        public int ProgressPercentage { get; private set; }
        public long? TotalBytes { get; private set; }

        public override string ToString()
        {
            // A null total formats as empty, so 512 bytes of an unknown size prints "0% (512 / )".
            return string.Format("{0}% ({1} / {2})", ProgressPercentage, BytesTransferred, TotalBytes);
        }
    }
}
