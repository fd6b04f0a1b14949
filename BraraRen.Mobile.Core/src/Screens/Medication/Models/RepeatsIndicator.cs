namespace BraraRen.Mobile.Core.Screens.Medication.Models
{
    /// <summary>
    /// The repeats left as display text (e.g. "2 rpts left") with the style that colours it.
    /// </summary>
    public record RepeatsIndicator(string Text, MedicationBadgeStyle Style);
}
