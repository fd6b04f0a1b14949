namespace BraraRen.Mobile.Core.Services.Order.Photo.Helpers
{
    public class UploadProgress
    {
        public UploadProgress(long bytesTransfered, long? totalBytes)
        {
            BytesTransfered = bytesTransfered;
            TotalBytes = totalBytes;

            if (totalBytes != null)
            {
                // Set only when the total is known, otherwise it stays 0. For example, 1024 of
                // 4096 bytes gives 25.
                ProgressPercentage = (int)(((float)bytesTransfered / (float)totalBytes.Value) * 100);
            }
        }

        public long BytesTransfered { get; private set; }
        public int ProgressPercentage { get; private set; }
        public long? TotalBytes { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}% ({1} / {2})", ProgressPercentage, BytesTransfered, TotalBytes);
        }
    }
}
