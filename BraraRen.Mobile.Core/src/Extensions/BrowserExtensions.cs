/*
 * Opens a URL through the Essentials browser abstraction as a page-sheet, system-preferred in-app
 * browser with its title shown, and tints the controls and toolbar from the current app colour
 * set; the returned task is the one from IBrowser.OpenAsync.
 */
using BraraRen.Mobile.Core.Style;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Mobile.Core.Extensions
{
#pragma warning disable IDE1006
    public static class BrowserExtensions
    {
        public static Task OpenInEmbeddedBrowserAsync(this IBrowser browser, string url)
        {
            return browser.OpenAsync(url, new BrowserLaunchOptions
            {
                Flags = BrowserLaunchFlags.PresentAsPageSheet,
                LaunchMode = BrowserLaunchMode.SystemPreferred, 
                TitleMode = BrowserTitleMode.Show,
                PreferredControlColor = Styles.Instance.AppColours.TextOnPrimaryColour,
                PreferredToolbarColor = Styles.Instance.AppColours.Accent
            });            
        }
    }
#pragma warning restore IDE1006
}
