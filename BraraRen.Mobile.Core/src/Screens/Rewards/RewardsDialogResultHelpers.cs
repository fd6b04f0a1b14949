/*
 * Extension that returns true only when a Prism dialog result carries a "VerifiedState" string
 * equal to "verified", ignoring case.
 */
using Prism.Services.Dialogs;
using System;

namespace BraraRen.Mobile.Core.Screens.Rewards
{
    public static class RewardsDialogResultHelpers
    {
        public static bool ResultContainsSuccessfulVerification(this IDialogResult result)
        {
            if (result.Parameters is { } parameters)
            {

                // A missing key leaves value null, which compares unequal, so the method returns
                // false.
                parameters.TryGetValue("VerifiedState", out string value);
                return string.Equals(value, "verified", StringComparison.InvariantCultureIgnoreCase);
            }
            return false;


        }
    }
}
