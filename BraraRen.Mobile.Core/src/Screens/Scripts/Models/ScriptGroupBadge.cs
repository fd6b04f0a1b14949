/*
 * Immutable record pairing a badge's text with its ScriptBadgeStyle, compared by value.
 */
namespace BraraRen.Mobile.Core.Screens.Scripts.Models;

public record ScriptGroupBadge(string Text, ScriptBadgeStyle Style);
