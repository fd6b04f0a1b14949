/*
 * Immutable record holding a repeat count, its badge style and a FromMultiple flag.
 */
namespace BraraRen.Mobile.Core.Screens.Scripts.Models;

public record ScriptGroupRepeatsIndicator(int Count, ScriptBadgeStyle Style, bool FromMultiple);
