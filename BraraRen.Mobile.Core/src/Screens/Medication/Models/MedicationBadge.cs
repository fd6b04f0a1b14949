/*
 * A badge's display text paired with the style that colours it.
 */
namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    public record MedicationBadge(string Text, MedicationBadgeStyle Style);
}
