/*
 * Configures the quick-facts sheet that explains the reorganised medication list: a title, an
 * intro line, four facts, and a button whose CtaAction switches to the script list tab through the
 * injected navigation service.
 */
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Screens.Scripts.Dialogs.Base;
using Prism.Navigation;

namespace BraraRen.Mobile.Core.Screens.Scripts.Dialogs;

public class WelcomeToYourNewMedicationListDialogViewModel : QuickFactsSheetDialogViewModel
{
    /// <summary>
    /// Kept so the CtaAction closure can navigate when it runs, which is after construction.
    /// </summary>
    public INavigationService NavigationService { get; }
        
    public WelcomeToYourNewMedicationListDialogViewModel(INavigationService navigationServiceFactory)
    {
        NavigationService = navigationServiceFactory;
        // Setup runs after the assignment so that NavigationService is already set when the
        // closure is created.
        Setup();
    }

    private void Setup()
    {
        Title = "Welcome to your new Medication list ";
        // Non-empty, so this sheet shows the intro row, which is hidden when Intro is null or
        // empty.
        Intro = "Here are some changes and what you can expect after updating:";

        Facts =
        [
            new QuickFact(
                "file-prescription",
                "My medication list seems different...",
                $"Yes, your scripts have been thoughtfully grouped to make it easier. You'll now see all your scripts grouped together with the total number of repeats displayed.\r\n\r\nThey are organised like a folder, so that your oldest scripts appear first.\r\n\r\nIf they don't seem to be grouped correctly, your pharmacy can assist you with any issues."),
            new QuickFact(
                "file-plus",
                "Why does my total script count look bigger?",
                $"In this new 'folder-like' organisation system, each medication and its scripts are grouped together for a clearer overview. For example, if you have 2 scripts, and each has 5 repeats, they will now show as a total count of 10.\r\n\r\nThis organisation makes it easier to see what you have at a glance."),
            new QuickFact(
                "bell",
                "Where did my days of supply and reminder settings go?",
                $"To make this medication upgrade possible, we've had to reset the days of supply and your reminder settings. You will need to set these up again. This will also be a great way to check how your scripts have been organised."),
            new QuickFact(
                "qrcode",
                "Why does my eScript display '0' repeats available to order when I know I have repeats left?",
                $"eScript tokens are unique to each script and its associated repeats. When a script is dispensed, that particular eScript token is used up. \r\n\r\nTo update your medication list and the total repeat count, you may need to add in your new repeat eScript token. This should refresh the count and show the available repeats accordingly.")
        ];
        CtaText = "Show me myMeds";

        // Navigation happens only when CtaAction is invoked, not during Setup, and
        // "ScriptListPage" names the tab to select.
        CtaAction = () => NavigationService.SelectSelrefenTabAsync("ScriptListPage");
    }
}
