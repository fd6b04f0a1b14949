#nullable disable
using System;
using System.Collections.Generic;

namespace XamarinFastEntrySample.FastEntry
{
    /// <summary>
    /// Provides implementation for a fast entry where the only text
    /// entered is a numeric field
    /// </summary>
    public class XamarinIsNumericWithSpace
    {
        /// <summary>
        /// Keeps digits and at most one space, and only the last character is ever removed. A null
        /// oldString returns the text unchanged.
        /// </summary>
        public String ProcessIsNumericWithSpace(String entryText, string oldString, string newString)
        {
            var entry = entryText;

            if (oldString != null)
            {
                // check new length and if they entered any characters
                // massage the final character
                if (newString.Length > oldString.Length)
                {
                    var enteredString = "";
                    // Only the appended character is checked. A lone space does not parse as a
                    // double, hence its explicit case.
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
                    // Check if the character entered is a number and also check if have a space
                    if (!Double.TryParse(enteredString, out var number) && enteredString != " ")
                    {
                        // this isnt a number and we havent got a space so remove it.
                        entryText = entryText.Remove(entryText.Length - 1);
                        entry = entryText;
                    }
                    // check to see if this is a space.  If yes, make sure we havent already got one
                    else if (enteredString == " " && oldString.Contains(" "))
                    {
                        // we already have a space.  the user is trying to enter another one
                        entryText = entryText.Remove(entryText.Length - 1);
                        // e.g. old "12 3", typed " " gives "12 3 " and is cut back to "12 3".
                        entry = entryText;
                    }
                }
                else if (entryText.Length > 0)
                {
                    // remove the last character entered
                    // check if its valid
                    var currentEnteredString = entryText.Substring(entryText.Length - 1, 1);
                    // After a deletion only the final character is rechecked, so a leftover digit
                    // or space stays.
                    if (!Double.TryParse(currentEnteredString, out var number) && currentEnteredString != " ")
                    {
                        // this isnt a number or a space so remove it
                        entryText = entryText.Remove(entryText.Length - 1);
                        entry = entryText;
                    }
                }
            }
            return entry;
        }
    }
}
