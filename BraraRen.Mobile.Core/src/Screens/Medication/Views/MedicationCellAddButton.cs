using BraraRen.Mobile.Core.Screens.Scripts.Views;

namespace BraraRen.Mobile.Core.Screens.Medication.Views
{
  /// <summary>
  /// Add-to-order button of a medication cell: the same three faded states as the script cell's
  /// button, driven by SetState with the medication's order item state.
  /// </summary>
  public class MedicationCellAddButton : ScriptCellAddButton
  {
  }
}
