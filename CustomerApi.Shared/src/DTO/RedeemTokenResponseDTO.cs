/*
 * Fixes the success-and-result wrapper's result type to a redemption outcome.
 */
namespace CustomerApi.Shared.DTO;

public record RedeemTokenResponseDTO : OperationResultDTO<RedeemTokenOutcomeDTO>;
