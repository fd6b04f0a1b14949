/*
 * Carries a token to redeem together with its origin.
 */
namespace CustomerApi.Shared.DTO;

public record RedeemTokenRequestDTO
{
    public string Origin { get; set; }

    public string Token { get; set; }
}
