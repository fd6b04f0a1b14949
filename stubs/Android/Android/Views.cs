// Stand-in for the Android view classes that BraraRen.Mobile.Android touches: the activity's Window (status bar colour and
// the decor view's system UI flags), and the widgets behind the Xamarin.Forms renderers (TextView,
// EditText, Button) holding the properties the renderers set. Nothing is drawn: the device shows the
// Xamarin.Forms elements as text.
using System;
using Android.Graphics.Drawables;
using Android.Text;

namespace Android.Views
{
    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        LowProfile = 1,
        HideNavigation = 2,
        Fullscreen = 4,
        LightStatusBar = 8192,
    }

    public class View : Java.Lang.Object
    {
        public StatusBarVisibility SystemUiVisibility { get; set; }

        public Drawable Background { get; set; }
    }

    public sealed class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new();

        public Android.Graphics.Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public bool AllCaps { get; private set; }
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public bool SingleLine { get; private set; }
        public bool HorizontallyScrolling { get; private set; }
        public int MinLines { get; private set; }
        public int MaxLines { get; private set; } = int.MaxValue;

        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;

        /// <summary>
        /// Only the flag is stored. Android's setSingleLine also limits the view to one line, turns
        /// on horizontal scrolling and drops the multi-line input flag, so MaxLines,
        /// HorizontallyScrolling and InputType keep their values here.
        /// </summary>
        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;

        public void SetHorizontallyScrolling(bool whether) => HorizontallyScrolling = whether;

        public void SetLines(int lines) => MinLines = MaxLines = lines;

        public void SetMinLines(int minLines) => MinLines = minLines;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
        public Button() => SetAllCaps(true);
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        TextFlagMultiLine = 131072,
    }
}

namespace Android
{
    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string Camera = "android.permission.CAMERA";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2,
        Sign = 4,
        Verify = 8,
    }

    public static class KeyProperties
    {
        public const string KeyAlgorithmEc = "EC";
        public const string DigestSha256 = "SHA-256";
    }

    /// <summary>What a key store key is made with: its alias, purposes, curve and digests.</summary>
    public sealed class KeyGenParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        private KeyGenParameterSpec()
        {
        }

        public string KeystoreAlias { get; private set; }
        public KeyStorePurpose Purposes { get; private set; }
        public Java.Security.Spec.IAlgorithmParameterSpec AlgorithmParameterSpec { get; private set; }
        public string[] Digests { get; private set; } = Array.Empty<string>();

        public sealed class Builder : Java.Lang.Object
        {
            private readonly KeyGenParameterSpec _spec = new();

            /// <summary>
            /// No alias check here, unlike Android, whose builder throws on a null or empty alias.
            /// </summary>
            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                _spec.KeystoreAlias = keystoreAlias;
                _spec.Purposes = purposes;
            }

            public Builder SetAlgorithmParameterSpec(Java.Security.Spec.IAlgorithmParameterSpec spec)
            {
                _spec.AlgorithmParameterSpec = spec;
                return this;
            }

            public Builder SetDigests(params string[] digests)
            {
                _spec.Digests = digests;
                return this;
            }

            /// <summary>
            /// Each call returns the same spec, so setter calls made after Build change specs
            /// already built. Android builds a new one each time.
            /// </summary>
            public KeyGenParameterSpec Build() => _spec;
        }
    }
}
