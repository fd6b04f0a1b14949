/*
 * Response type with no members; it serializes as an empty JSON object.
 */
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO;
public class ConfirmLoyaltyAccountResponseDTO
{
}
