/*
 * Cycles the header through every SelrefenDetailPageHeaderStyle value, one every two seconds,
 * while the page is showing, using each value's name as the title. A background loop picks the
 * next style, and each style change runs on the main thread. The Disappearing event sets the flag
 * that ends the loop.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Startup;
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.Abstractions.Page
{
    public class TestDetailPage : SelrefenDetailPage<FirstLaunchViewModel>
    {
        public TestDetailPage(FirstLaunchViewModel viewModel, IStyles styles) : base(viewModel, styles)
        {
            
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            bool stop = false;
            _ = Task.Run(async () =>
            {
                var teststyles = Enum.GetValues(typeof(SelrefenDetailPageHeaderStyle)).OfType<SelrefenDetailPageHeaderStyle>().ToList();
                var i = 0;
                while (!stop)
                {
                    // The modulo wraps the index. With 8 style values, for example, the ninth pass
                    // shows the first style again.
                    var next = teststyles[i++ % teststyles.Count];
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            // Any exception from a style change is swallowed, so one failing style
                            // does not stop the cycle.
                            SetHeaderStyle(next, next.ToString());
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    });
                    await Task.Delay(TimeSpan.FromSeconds(2));
                }
            });
            // The loop checks the flag only between two-second delays, so up to one more style
            // change can run after the page disappears.
            Disappearing += (_, _) => stop = true;
        }
    }
}
