#nullable disable
using System;
using System.Collections.Generic;

namespace XamarinFastEntrySample.FastEntry
{
    /// <summary>
    /// Provides implementation for a fast entry where the only text
    /// entered is a numeric field
    /// </summary>
    public class XamarinIsNumeric
    {
        /// <summary>
        /// Unlike the amount filter, a typed '.' is rejected, as it does not parse alone.
        /// </summary>
        public String ProcessIsNumeric(String entryText, string oldString, string newString)
        {
            var entry = entryText;

            if (oldString != null)
            {
                // check new length and if they entered any characters
                // massage the final character
                if (newString.Length > oldString.Length)
                {
                    var enteredString = "";
                    // An appended character is checked alone, so "12" plus "a" loses the "a".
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
                    // Check if the character entered is a number
                    if (!Double.TryParse(enteredString, out var number))
                    {
                        // this isnt a number so remove it
                        entryText = entryText.Remove(entryText.Length - 1);
                        entry = entryText;
                    }
                }
                else
                {
                    // Here the whole text must parse, so "1.5" stays and "12a" becomes "12". Only
                    // one character is removed.
                    if (!String.IsNullOrEmpty(entryText) && !Double.TryParse(entryText, out var number))
                    {
                        // this isnt a number so remove it
                        entryText = entryText.Remove(entryText.Length - 1);
                        entry = entryText;
                    }
                }
            }
            else
            {
                // With no old value the same whole-text check applies.
                if (!String.IsNullOrEmpty(entryText) && !Double.TryParse(entryText, out var number))
                {
                    // this isnt a number so remove it
                    entryText = entryText.Remove(entryText.Length - 1);
                    entry = entryText;
                }
            }

            return entry;
        }
    }
}
