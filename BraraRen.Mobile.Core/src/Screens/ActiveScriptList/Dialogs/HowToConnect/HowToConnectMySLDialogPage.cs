/*
 * Shows MySL connection help by reusing WhatsNewPage, passing the view model and styles through
 * and setting only the header title.
 */
using BraraRen.Mobile.Core.Screens.WhatsNew;

namespace BraraRen.Mobile.Core.Screens.ActiveScriptList.Dialogs.HowToConnect;

public class HowToConnectMySLDialogPage : WhatsNewPage
{
    public HowToConnectMySLDialogPage(HowToConnectMySLDialogViewModel vm, IStyles styles) : base(vm, styles)
    {
        HeaderTitle = "How to connect to MySL";
    }
}
