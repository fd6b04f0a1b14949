/*
 * Holds the four sort option labels as constants; All lists them in a fixed order, Alphabetical
 * first, which differs from the order they are declared in.
 */
using System.Collections.Generic;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList.ViewActiveScriptListScripts
{
    public static class KnownMedicationSort
    {
        public const string RepeatsAvailable = "Repeats available (low to high)";

        public const string DaysSupply = "Days supply (low to high)";

        public const string DaysSinceLastDispense = "Days since last dispense (high to low)";

        public const string Alphabetical = "Alphabetical (A to Z)";

        public static List<string> All { get; } = new()
        {
            Alphabetical,
            DaysSupply,
            DaysSinceLastDispense,
            RepeatsAvailable,
        };
    }
}
