#nullable disable
using System;
using System.Collections.Generic;

namespace XamarinFastEntrySample.FastEntry
{
    /// <summary>
    /// Provides implementation for a fast entry where the text
    /// entered will be validated dependning on its type.
    /// </summary>
    public class XamarinIsAmount
    {
        /// <summary>
        /// Keeps digits and at most one '.', and drops only the last character when it fails. With
        /// a null oldString the text is returned unchanged.
        /// </summary>
        public String ProcessIsAmount(String entryText, string oldString, string newString)
        {
            var entry = entryText;

            if (oldString != null)
            {
                // check new length and if they entered any characters
                // massage the final character
                if (newString.Length > oldString.Length)
                {
                    var enteredString = "";
                    // Only the last character is checked, as if typing appends. With an empty old
                    // value the whole new value is parsed, so pasting "12" passes.
                    if (oldString.Length > 0)
                    {
                        // remove everything from the string except for the end character
                        enteredString = entryText.Remove(0, entryText.Length - 1);
                    }
                    else
                    {
                        // no old string was provided so use the new string as the entered string
                        enteredString = newString;
                    }
                    // Check if the character entered is a number and also check if it a decimal point
                    if (!Double.TryParse(enteredString, out var number) && enteredString != ".")
                    {
                        // this isnt a decimal number so remove it
                        entryText = entryText.Remove(entryText.Length - 1);
                        entry = entryText;
                    }
                    // check to see if this is a decimal.  If yes, make sure we havent already got a .
                    else if (enteredString == "." && oldString.Contains("."))
                    {
                        // we already have a decimal point.  the user is trying to enter another one
                        entryText = entryText.Remove(entryText.Length - 1);
                        // e.g. old "1.5", typed "." gives "1.5." and is cut back to "1.5". A lone
                        // "." does not parse as a double, hence its explicit case.
                        entry = entryText;
                    }
                }
                else if (entryText.Length > 0)
                {
                    // remove the last character entered
                    // check if its valid
                    var currentEnteredString = entryText.Substring(entryText.Length - 1, 1);
                    // Deletions and same-length edits recheck only the last character.
                    if (!Double.TryParse(currentEnteredString, out var number) && currentEnteredString != ".")
                    {
                        // this isnt a decimal number so remove it
                        entryText = entryText.Remove(entryText.Length - 1);
                        entry = entryText;
                    }
                }
            }
            return entry;
        }
    }
}
