// Stand-in for Xamarin.CommunityToolkit.Extensions.VisualElementExtension: toasts. A toast is handed to
// whoever shows it on this platform through the ToastShown event (the console device prints it), and
// the returned task ends when the toast's Duration has passed.
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtension
    {
        // Raised with the element the toast is shown over (usually the current page).
        public static event EventHandler<ToastOptions> ToastShown;

        public static async Task DisplayToastAsync(this VisualElement element, ToastOptions toastOptions)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            ToastShown?.Invoke(element, toastOptions);
            await Task.Delay(toastOptions.Duration).ConfigureAwait(false);
        }
    }
}
