namespace BraraRen.DTO.HealthProgram.HealthProgram;

/// <summary>
/// Marks a health program item that keeps JSON properties it has no member for (ExtensionItemBase).
/// </summary>
public interface IExtensionItem
{
}
