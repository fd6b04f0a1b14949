/*
 * Android editor renderer that removes the native underline background and makes the text box
 * wrapping multi-line text, exactly five lines tall.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using BraraRen.Mobile.Android.Renderers.StandardEntry;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BraraRen.Mobile.Android.Renderers.StandardEntry
{
    public class DroidStandardEditorRenderer : EditorRenderer
    {
        public DroidStandardEditorRenderer(Context context) : base(context)
        {
        }

        private Editor ElementV2
        {
            get { return Element; }
        }

        protected override FormsEditText CreateNativeControl()
        {
            var native = base.CreateNativeControl();
            return native;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // Styling applies only once a native control exists. If Control is null, the call
            // leaves it unstyled.
            if (Control != null)
            {
                Control.Background = null;
				// The multi-line flag plus SetSingleLine(false) and no horizontal scrolling make
				// long text wrap instead of extending sideways.
				Control.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
				Control.SetSingleLine(false);
				Control.SetHorizontallyScrolling(false);
				// Setting lines, min and max all to 5 pins the height at five lines, however much
				// text there is.
				Control.SetLines(5);
				Control.SetMinLines(5);
				Control.SetMaxLines(5);
			}
        }
    }
}
