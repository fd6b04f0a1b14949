namespace BraraRen.DTO.TokenLookup
{
    /// <summary>
    /// Unset is the zero value, so an unrecorded ingestion method is not confused with DeepLink.
    /// </summary>
    public enum TokenIngestionMethod
    {
        Unset,
        DeepLink,
        Clipboard,
        ManualEntry,
        FromMedicationList,
        // Ways the mobile app (008) checks for: a token read by scanning a QR code.
        ScanQrCode,
        QrCodeReader
    }
}
