namespace BraraRen.Mobile.Core.Screens.TokenLookup;

/// <summary>
/// Describes navigation parameter keys for eprescription / token lookup flows.
/// </summary>
public static class KnownNavParameters
{
    /// <summary>
    /// Navigation parameter keys; sender and receiver must use these exact strings.
    /// </summary>
    public const string Refresh = "refresh";

    /// <summary>
    /// Carries the electronic prescription token; the next two keys carry how it was obtained and
    /// whether the page is shown modally from a deep link.
    /// </summary>
    public const string ElectronicPrescriptionToken = "token";
    public const string ElectronicPrescriptionIngestionMethod = "token-ingestion-method";
    public const string PresentingModallyFromDeepLink = "modal-deeplink";
}
