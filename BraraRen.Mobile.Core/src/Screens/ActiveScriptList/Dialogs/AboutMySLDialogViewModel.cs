/*
 * Fills a quick-facts dialog about linking a script list: the constructor sets the Title, Intro,
 * Facts and CtaText members inherited from QuickFactsSheetDialogViewModel to fixed text, and the
 * base class is left to present them.
 */
using System.Collections.Generic;
using BraraRen.Mobile.Core.Screens.Scripts.Dialogs.Base;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList.Dialogs
{
    public class AboutMySLDialogViewModel : QuickFactsSheetDialogViewModel
    {
        public AboutMySLDialogViewModel()
        {
            Title = "My Script List";

            Intro = "My Script List is a secure, Government-approved system that contains a list of all your active scripts so that you, your Doctor or pharmacy (with permission) can access your scripts." +
                    "\n\nHere are some of the features and benefits of linking your My Script List in braraRen.";

            // Each QuickFact takes three strings in order: a Unicode private-use code point kept
            // as written, then a heading, then body text.
            Facts = new List<QuickFact>()
            {
                new("\uF5E8", "All your scripts in the one place", "braraRen will contain a comprehensive list of all your scripts from your My Script List, along with scripts that you may have other pharmacies managing on your behalf."),
                new("\uF03A", "Up-to-date script list", "Your script list refreshes automatically after doctors visits or when your pharmacy has dispensed your scripts. There's no need for you to manually add eScripts or paper scripts into the app for ordering."),
                new("\uF127", "Unlink from My Script List", "You can unlink anytime, which will remove any of the scripts that are from the My Script List. eScripts that have been added by you will stay in the list."),
                new("\uF317", "Missing scripts?", "They may have not been uploaded to the My Script List by your Doctor or pharmacy, so please check with them for assistance. You can continue to manually add your eScripts to the app if you have your eScript token in your SMS or email. "),
            };

            // Label for the single call-to-action; no command is attached in this constructor.
            CtaText = "Ok";
        }
    }
}
