namespace BraraRen.DTO.TokenLookup
{
    /// <summary>
    /// Unset is the zero value, so an unassigned outcome never reads as Found or NotFound.
    /// </summary>
    public enum PerformTokenLookupOutcome
    {
        Unset,
        Found,
        NotFound,
        NotAuthorized,
        InvalidRequest,
        Error,
        Dispensed,
        Expired,
        Cancelled,
        Deferred,
        Disabled,
        Ceased,
        // Checked by the mobile app (008): a scanned QR code held only part of a token.
        FailureQrCodeIncomplete
    }
}
