/*
 * Carries only a success flag for an ASL script visibility update.
 */
#nullable disable


namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record SetCustomerAslScriptVisibilityResponseDTO
{
    public bool Success { get; set; }
}
