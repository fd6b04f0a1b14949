/*
 * Carries an order's loyalty and rewards figures, each serialized under an explicit snake_case
 * JSON name that overrides any serializer naming policy. As a record, two instances compare equal
 * when every property matches. Points and dollar balances, item sum and estimated and actual
 * redemptions are separate decimals; nothing here derives one from another.
 */
using System.Text.Json.Serialization;

namespace ShoppingApi.Shared.DTO.Order;

public record RewardsDataDTO
{
    [JsonPropertyName("customer_rewards_number")] public string CustomerRewardsNumber { get; set; }

    [JsonPropertyName("burn_loyalty_points")] public bool BurnLoyaltyPoints { get; set; }

    [JsonPropertyName("loyalty_member_id")] public string LoyaltyMemberId { get; set; }

    [JsonPropertyName("loyalty_member_verified")] public bool LoyaltyMemberVerified { get; set; }

    [JsonPropertyName("current_points_balance")] public decimal CurrentPointsBalance { get; set; }

    [JsonPropertyName("current_dollar_balance")] public decimal CurrentDollarBalance { get; set; }

    [JsonPropertyName("product_items_sum")] public decimal ProductItemsSum { get; set; }
    
    [JsonPropertyName("estimate_dollar_redeemed")] public decimal EstimateDollarRedeemed { get; set; }
    
    [JsonPropertyName("actual_dollar_redeemed")] public decimal ActualDollarRedeemed { get; set; }
}
