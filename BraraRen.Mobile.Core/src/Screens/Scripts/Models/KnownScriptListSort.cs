/*
 * Holds the four sort labels for the script list as string constants and exposes them through All,
 * which other code can use as the choices offered.
 */
using System.Collections.Generic;

namespace BraraRen.Mobile.Core.Screens.Scripts.Models;

#nullable enable

public static class KnownScriptListSort
{
    public const string RepeatsAvailable = "Repeats available (low to high)";
    public const string DaysSupply = "Days supply (low to high)";
    public const string DaysSinceLastDispense = "Days since last dispense (high to low)";
    public const string Alphabetical = "Alphabetical (A to Z)";

    /// <summary>
    /// Alphabetical comes first here, even though it is declared last.
    /// </summary>
    public static List<string> All { get; } =
     new()
     {
         Alphabetical,
         DaysSupply,
         DaysSinceLastDispense,
         RepeatsAvailable
     };

}
