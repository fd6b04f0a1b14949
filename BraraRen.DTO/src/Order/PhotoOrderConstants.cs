namespace BraraRen.DTO.Order
{
    /// <summary>
    /// Contains constant values used in photo orders.
    /// </summary>
    public static class PhotoOrderConstants
    {
        /// <summary>
        /// Specifies the name of the HTTP header part that contains the metadata for the photo order upload.
        /// </summary>
        public const string UploadHeaderIdentifier = "data";

        /// <summary>
        /// Specifies the name of the file in the multipart body part that contains the metadata for the photo order upload.
        /// </summary>
        public const string UploadHeaderFilename = UploadHeaderIdentifier + ".json";

        /// <summary>
        /// Specified the name of the image part in the multipart body.
        /// </summary>
        public const string UploadImageIdentifier = "image";
    }
}
