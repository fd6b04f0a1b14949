#nullable disable
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace XamarinFastEntrySample.FastEntry
{
    /// <summary>
    /// Provides implementation for a fast entry where the text to be
    /// entered will be masked by a users defined  mask.
    /// </summary>
    public class XamarinMask
    {
        /// <summary>
        /// '#' in the mask takes any typed character, and other mask characters are inserted as
        /// literals. This acts only when the text grows from a non-blank value that already fits
        /// the mask.
        /// </summary>
        public String ProcessMask(String entryText, string oldString, string newString, string mask)
        {
            var entry = entryText;

            // check new length and if they entered any characters
            // massage the final character
            if (String.IsNullOrWhiteSpace(oldString) == false &&
                returnCheck(oldString, mask) == true &&
                newString.Length > oldString.Length)
            {
                // check the mask here to see which characters are on it
                if (mask.Length >= newString.Length)
                {
                    // mask exists so get the extra length on the mask length
                    var pos = entryText.Length - 1;
                    var maskCharacter = mask.Substring(pos, 1);
                    var enteredString = "";
                    if (oldString.Length > 0)
                    {
                        // remove everything from the string except for the end character
                        enteredString = newString.Substring(newString.Length - 1);
                    }
                    else
                    {
                        // no old string was provided so use the new string as the entered string
                        enteredString = newString;
                    }

                    // remove the last character from the entry
                    if (entry.Length > 1)
                    {
                        entry = entry.Remove(entry.Length - 1, 1);
                    }
                    else
                    {
                        entry = "";
                    }

                    if (maskCharacter == "#")
                    {
                        entry += enteredString;
                    }
                    else
                    {
                        // we need to get the . and / are there now and add them to the string
                        var extraCharacters = mask.Substring(pos);

                        // e.g. mask "##/##", old "12", typed "3": pos 2 is '/', so "12" + "/" +
                        // "3" gives "12/3". With no '#' left only literals are added and the typed
                        // character is lost.
                        foreach (var chr in extraCharacters)
                        {
                            if (chr.ToString() == "#")
                            {
                                entry += enteredString;
                                break;
                            }

                            entry += chr.ToString();
                        }
                    }
                }
                else
                {
                    // The text is longer than the mask, so the typed character is discarded.
                    entry = oldString;
                }
            }
            return entry;
        }

        /// <summary>
        /// True when oldValue is no longer than the mask and matches every non-'#' mask character,
        /// e.g. "12/" fits "##/##" but "12-" does not.
        /// </summary>
        private bool returnCheck(String oldValue, String mask)
        {
            var idx = 0;
            // check if the old value we are passing in exceeds the mask contents.
            if (mask.Length < oldValue.Length)
            {
                return false;
            }
            // cut down the mask to the same length as our oldValue
            var currentMask = mask.Substring(0, oldValue.Length);
            foreach (var num in currentMask)
            {
                if (num.ToString() != "#" && num.ToString() != oldValue.Substring(idx, 1))
                {
                    return false;
                }
                idx += 1;
            }
            return true;
        }
    }
}
