/*
 * Fills the shared quick-facts sheet with fixed explanatory content: a title, six facts that each
 * pair an icon name with a heading and body text, and the button label. No Intro or CtaAction is
 * assigned here.
 */
using BraraRen.Mobile.Core.Screens.Scripts.Dialogs.Base;

namespace BraraRen.Mobile.Core.Screens.Scripts.Dialogs;

public class HowMyMedsWorksDialogViewModel : QuickFactsSheetDialogViewModel
{
    public HowMyMedsWorksDialogViewModel()
    {
        // Values are set in the constructor, which finishes before the instance can be bound, so
        // the sheet is built with them already filled in.
        Title = "How myMeds works";

        // Icon values are names such as "qrcode" rather than character codes, and the body strings
        // separate paragraphs with \r\n\r\n.
        Facts =
        [
            new QuickFact(
                "qrcode",
                "How eScript tokens work",
                $"eScript tokens are unique for each script and its repeats. When you use an eScript, the token for the next repeat is generated, which is why you might see '0 repeats available' for a script that was recently dispensed. When you're ready to use a repeat, simply add the new eScript token."),
            new QuickFact(
                "folders",
                "Scripts are organised by medication",
                $"All your scripts for the same medication are grouped together, showing you the total number of repeats available.\r\n\r\nFor example, if Medication A has one script with 3 repeats and another with 5 repeats, the total would be 8 repeats. Scripts are organised like in a folder, with the oldest scripts prioritised at the top of the list. It's designed to simplify keeping track of your scripts."),
            new QuickFact(
                "user",
                "Scripts sorted by person's name",
                $"Whether it's for you or Jane Citizen, find scripts organised under each person's name.\r\n\r\nYou can talk to your pharmacy about setting up 'Family Mode' for better management."),
            new QuickFact(
                "bell",
                "Script alerts and reminders",
                $"Important details, such as your last repeats or scripts that are about to expire, are highlighted in red.\r\n\r\nYou can also set up reminders for when your supply is low, expiring, or when you're on your last script, ensuring you always know when it's time to reorder or renew scripts with your doctor."),
            new QuickFact(
                "file-prescription",
                "Paper scripts vs eScripts",
                $"Paper scripts require you to physically hand over the script at the pharmacy, even if you've previously sent a photo of your script to order in advance; you must still bring the original paper script and repeat to collect your medication. With eScripts you can show a QR code in-store or order online, with no physical script needed."),
            new QuickFact(
                "file",
                "Medications you're not taking anymore",
                $"If there are medications you've stopped taking, you can 'archive' them to keep your active list tidy while keeping a record. If you want to completely remove a script that's possible too.")
        ];

        // Because this is non-null, the sheet shows its button with this label.
        CtaText = "Got it";
    }
}
