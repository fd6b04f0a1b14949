#nullable disable
using System;
using System.Collections.Generic;

namespace XamarinFastEntrySample.FastEntry
{
    /// <summary>
    /// Provides implementation for a fast entry where the
    /// text entered will be limited by a max length
    /// </summary>
    public class XamarinMaxLength
    {
        /// <summary>
        /// Only growing text is trimmed.
        /// </summary>
        public String ProcessLength(String entryText, string oldString, string newString, int? maxLength)
        {
            var entry = entryText;

            if (oldString != null)
            {
                // check new length and if they entered any characters
                // massage the final character
                if (newString.Length > oldString.Length)
                {
                    // A null maxLength makes this comparison false, so no limit applies. Only one
                    // character is cut per call.
                    if (entryText.Length > maxLength)
                    {
                        entryText = entryText.Remove(entryText.Length - 1);
                        entry = entryText;
                    }
                }
            }
            return entry;
        }
    }
}
