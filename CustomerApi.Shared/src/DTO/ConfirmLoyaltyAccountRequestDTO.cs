/*
 * Request body carrying one nullable token for loyalty account confirmation.
 */
#nullable enable
namespace CustomerApi.Shared.DTO;
public class ConfirmLoyaltyAccountRequestDTO
{
    public string? Token { get; set; }
}
