/*
 * Subclasses the SuperWebView control with an empty constructor and no members of its own.
 */
using Axemasta.SuperWebView;

namespace BraraRen.Mobile.Core.Controls.WebView
{
    public class SingleWindowSuperWebView : SuperWebView
    {
        public SingleWindowSuperWebView()
        {
            
        }
    }
}
