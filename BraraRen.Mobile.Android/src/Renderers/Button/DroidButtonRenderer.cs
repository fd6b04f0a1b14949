/*
 * Android button renderer that disables the native all-caps transform, so labels keep the casing
 * set in Xamarin.Forms. Control may be null, hence the null-conditional call.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BraraRen.Mobile.Android.Renderers.Button
{
    public class DroidButtonRenderer : ButtonRenderer
    {
        public DroidButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            Control?.SetAllCaps(false);
        }
    }
}
