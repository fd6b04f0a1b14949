/*
 * Carries a script id and whether that script should be visible.
 */
namespace CustomerApi.Shared.DTO.ActiveScriptList
{
    public record SetAslScriptVisibilityDTO
    {
        public string ScriptId { get; set; }
        public bool Visible { get; set; }
    }
}
