namespace CustomerApi.Shared.DTO;

/// <summary>
/// An instance serializes as an empty JSON object, {}.
/// </summary>
public class SyncCustomerOffersRequestDTO
{
    // Nothing to be sent for this.
}
