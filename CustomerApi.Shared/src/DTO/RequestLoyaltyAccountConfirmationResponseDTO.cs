namespace CustomerApi.Shared.DTO;

/// <summary>
/// An instance serializes as an empty JSON object, not null.
/// </summary>
public class RequestLoyaltyAccountConfirmationResponseDTO
{
    // Nothing here currently.
}
