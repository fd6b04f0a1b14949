/*
 * Builds Xamarin.Forms styles from a colour set and screen-dependent multipliers, and exposes them
 * one by one and as an implicit ResourceDictionary. The constructor builds two styles eagerly,
 * records itself as Instance, assigns the standard colours and then sets the static multipliers
 * from display width and platform. The other styles are built on first read and cached in private
 * fields. Assigning AppColours clears those caches by reflection, so the next read rebuilds them
 * with the new colours and the current multipliers.
 */
using System;
using System.Linq;
using System.Reflection;

using BraraRen.Mobile.Core.Controls;

using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Style
{
    /// <summary>
    /// Styles that can be placed in any ResourceDictionary
    /// </summary>
    public class Styles : IStyles
    {
        /// <summary>
        /// Static global values allowing normal C# logic to account for font scale settings
        /// </summary>
        public static double FontSizeMultiplier = 1.0;

        public static double ScaleMultiplier = 1.0;
        public static double SpacingMultiplier = 1.0;

        protected readonly Serilog.ILogger Logger;
        protected readonly IDeviceInfo DeviceInfo;
        protected readonly IDeviceDisplay DeviceDisplay;

        public double FontScaleMultiplier { get; private set; }

        /// <summary>
        /// These explicit members expose the static values, which all instances share, through
        /// IStyles.
        /// </summary>
        double IStyles.FontSizeMultiplier => FontSizeMultiplier;
        double IStyles.ScaleMultiplier => ScaleMultiplier;
        double IStyles.SpacingMultiplier => SpacingMultiplier;

        public double GetNamedSize(NamedSize size, Type type) => Device.GetNamedSize(size, type);

        public double GetScaledFontSize(double input)
        {
            return input * FontScaleMultiplier;
        }

        public static Styles Instance
        {
            get;
            private set;
        }

        public const int CornerRadius = 6;

        private Style<Page> basePage;
        private Style<NavigationPage> baseNavPage;

        private Style<Frame> baseFrame;

        private Style<Button> baseButton;
        private Style<Button> primaryButton;
        private Style<Button> secondaryButton;

        private Style<StandardEntry> baseEntry;

        private Style<Label> baseLabel;
        private Style<Label> boldLabel;
        private Style<Label> h1Label;
        private Style<Label> h2Label;
        private Style<Label> h3Label;
        private Style<Label> inputDescriptionLabel;
        private Style<Label> inputDescriptionNonBoldLabel;

        private Style<Slider> baseSlider;
        private Style<Switch> baseSwitch;

        private Style<IndicatorView> baseIndicatorView;

        public Style<View> BaseView;
        public Style<ActivityIndicator> BaseActivityIndicator;

        private AppColourSet _appColours;

        /// <summary>
        /// Each read builds a new dictionary. Reading the lazy properties creates any style not yet
        /// cached, so the dictionary never holds null entries.
        /// </summary>
        public ResourceDictionary Implicit => new ResourceDictionary
        {
            BaseView,
            BaseFrame,
            Button,
            BaseLabel,
            BaseEntry,
            BasePage,
            NavigationPage,
            BaseSlider,
            BaseSwitch,
            BaseIndicatorView,
            BaseActivityIndicator,
        };

        /////////////////////////////
        /// Styles
        /////////////////////////////

        #region Frame

        public Style<Frame> BaseFrame => baseFrame ?? (baseFrame = AppStyle.Create<Frame>(new()
        {
            {Layout.IsClippedToBoundsProperty, true},
            {Frame.HasShadowProperty, false},
            {Frame.PaddingProperty, 0},
        }));

        #endregion

        #region Buttons

        /// <summary>
        /// Accent background and TextOnPrimaryColour text layered over BaseButton's padding,
        /// corners and font; cached in secondaryButton.
        /// </summary>
        public Style<Button> Button => secondaryButton ?? (secondaryButton = AppStyle.Create<Button>(new()
        {
            {Xamarin.Forms.Button.BackgroundColorProperty, AppColours.Accent},
            {Xamarin.Forms.Button.TextColorProperty, AppColours.TextOnPrimaryColour},
        }).BasedOn(BaseButton));

        /// <summary>
        /// Padding is 14 scaled by ScaleMultiplier and by a further 0.8 on Android, e.g. 14 × 0.8 ×
        /// 0.8 = 8.96 on a narrow Android screen.
        /// </summary>
        private Style<Button> BaseButton => baseButton ??= AppStyle.Create<Button>(new()
        {
            {Xamarin.Forms.Button.PaddingProperty, 14 * ScaleMultiplier * (DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android ? 0.8 : 1)},
            {Xamarin.Forms.Button.CornerRadiusProperty, CornerRadius},
            {Xamarin.Forms.Button.FontSizeProperty, GetNamedSize(NamedSize.Medium, typeof(Button)) * FontSizeMultiplier},
            {Xamarin.Forms.Button.FontFamilyProperty, "Semibold"},
        });

        #endregion

        #region Labels + Inputs

        public Style<Label> BaseLabel => baseLabel ?? (baseLabel = AppStyle.Create<Label>(new()
        {
            {Label.TextColorProperty, AppColours.TextColour},
            {Label.FontSizeProperty, GetNamedSize(NamedSize.Large, typeof(Label)) * FontSizeMultiplier},
            {Label.FontFamilyProperty, "Regular"},
        }));

        /// <summary>
        /// Changes only the font family; colour and size come from BaseLabel.
        /// </summary>
        public Style<Label> BoldLabel => boldLabel ?? (boldLabel = AppStyle.Create<Label>(new()
        {
            {Label.FontFamilyProperty, "Semibold"},
        }).BasedOn(BaseLabel));

        /// <summary>
        /// The int cast truncates, e.g. a Large size of 22 with multiplier 0.8 gives 22 × 0.6 × 0.8
        /// = 10.56, which becomes 10.
        /// </summary>
        public Style<Label> InputDescriptionLabel => inputDescriptionLabel ?? (inputDescriptionLabel = AppStyle.Create<Label>(new()
        {
            {Label.FontSizeProperty, (int)(GetNamedSize(NamedSize.Large, typeof(Label)) * 0.6 * FontSizeMultiplier)},
        }).BasedOn(BoldLabel));

        public Style<Label> InputDescriptionNonBoldLabel => inputDescriptionNonBoldLabel ?? (inputDescriptionNonBoldLabel = AppStyle.Create<Label>(new()
        {
            {Label.FontSizeProperty, (int)(GetNamedSize(NamedSize.Large, typeof(Label)) * 0.6 * FontSizeMultiplier)},
        }).BasedOn(BaseLabel));

        /// <summary>
        /// Thickness(10, 12) means 10 left and right and 12 top and bottom before scaling. The
        /// border is Accent while focused and transparent otherwise.
        /// </summary>
        private Style<StandardEntry> BaseEntry => baseEntry ?? (baseEntry = AppStyle.Create<StandardEntry>(new()
        {
            {Label.TextColorProperty, AppColours.TextColour},
            {StandardEntry.PaddingProperty, new Thickness(10, 12).Multiply(ScaleMultiplier)},
            {StandardEntry.BorderColorProperty, AppColours.BackgroundColour},
            {StandardEntry.BorderThicknessProperty, 1},
            {StandardEntry.CornerRadiusProperty, CornerRadius},
            {StandardEntry.FocusedBorderColorProperty, AppColours.Accent},
            {StandardEntry.UnfocusedBorderColorProperty, Color.Transparent},
            {Label.FontSizeProperty, GetNamedSize(NamedSize.Medium, typeof(Label)) * FontSizeMultiplier},
            {Label.FontFamilyProperty, "Regular"},
            {View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand},
        }));

        #endregion

        #region Pages

        /// <summary>
        /// ApplyToDerivedTypes lets derived pages such as ContentPage pick up the background colour
        /// too.
        /// </summary>
        public Style<Page> BasePage => basePage ?? (basePage = AppStyle.Create<Page>(new()
        {
            {Page.BackgroundColorProperty, AppColours.BackgroundColour},
        }).ApplyToDerivedTypes(true));

        public Style<NavigationPage> NavigationPage => baseNavPage ?? (baseNavPage = AppStyle.Create<NavigationPage>(new ()
        {
        }));

        #endregion

        public Styles(Serilog.ILogger logger, IDeviceInfo deviceInfo, IDeviceDisplay deviceDisplay)
        {
            // Built before SetScale runs, so it uses ScaleMultiplier as it stands at construction,
            // which is 1.0 on the first construction. As a public field it is not cleared by
            // ZeroStyles.
            BaseView = AppStyle.Create<View>(new()
            {
                {View.MarginProperty, new Thickness(0, 4).Multiply(ScaleMultiplier)},
            }).ApplyToDerivedTypes(true);

            
            // Instance is still null on the first construction, so the standard colour set
            // supplies the accent. Later constructions take the accent from the previous
            // instance's colours.
            BaseActivityIndicator = AppStyle.Create<ActivityIndicator>(
                new()
                {
                    {VisualElement.ScaleProperty, Device.RuntimePlatform == "Android" ? 0.7 : 1},
                    {ActivityIndicator.ColorProperty, (Instance?.AppColours ?? new StandardAppColourSet()).Accent.MultiplyAlpha(0.7)},
                }).ApplyToDerivedTypes(true);

            Logger = logger;
            DeviceInfo = deviceInfo;
            DeviceDisplay = deviceDisplay;
            Instance = this;

            // The setter runs ZeroStyles, and SetScale then sets the multipliers before any lazy
            // style reads them.
            AppColours = new StandardAppColourSet();
            SetScale();
        }

        private void SetScale()
        {
            // Takes the platform's Medium label size relative to 14, e.g. a Medium size of 14
            // gives 1.0 and 16 gives about 1.14.
            FontScaleMultiplier = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) / 14;

            try
            {
                // Screens narrower than 700 get 0.8, 0.8 and 0.6, and those from 700 up to 760 get
                // 0.85, 0.85 and 0.65. If reading the display throws, the multipliers keep their
                // current values.
                if (DeviceDisplay.MainDisplayInfo.Width < 700)
                {
                    FontSizeMultiplier = 0.8;
                    ScaleMultiplier = 0.8;
                    SpacingMultiplier = 0.6;
                }
                else if (DeviceDisplay.MainDisplayInfo.Width < 760)
                {
                    FontSizeMultiplier = 0.85;
                    ScaleMultiplier = 0.85;
                    SpacingMultiplier = 0.65;
                }
                else if (DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android)
                {
                    // Only wide Android screens reach this branch; it multiplies the current
                    // values, so from 1.0 the font multiplier becomes 0.83.
                    FontSizeMultiplier *= 0.83;
                    ScaleMultiplier *= 0.9;
                    SpacingMultiplier *= 0.85;
                }
            }
            catch (Exception)
            {

            }
        }

        #region Colour Sets

        public AppColourSet AppColours
        {
            get => _appColours;
            // Replacing the colours clears the cached lazy styles, so each is rebuilt with the new
            // colours on its next read.
            set
            {
                _appColours = value;
                ZeroStyles();
            }
        }

        private Style<Slider> BaseSlider => baseSlider ??= AppStyle.Create<Slider>(new()
        {
            {Slider.MaximumTrackColorProperty, AppColours.TextColour},
            {Slider.MinimumTrackColorProperty, AppColours.Primary},
        });

        private Style<Switch> BaseSwitch => baseSwitch ??= AppStyle.Create<Switch>(new()
        {
            {Switch.ThumbColorProperty, Color.White},
            {Switch.OnColorProperty, AppColours.Accent},
        });

        private Style<IndicatorView> BaseIndicatorView => baseIndicatorView ??= AppStyle.Create<IndicatorView>(new()
        {
            {View.MarginProperty, 20 * ScaleMultiplier},
            {IndicatorView.SelectedIndicatorColorProperty, AppColours.Accent},
            {IndicatorView.IndicatorColorProperty, AppColours.Accent},
        });

        #endregion

        /// <summary>
        /// Clears non-public instance fields that are not of an interface type and whose names do
        /// not start with "_" or "&lt;". This spares _appColours, auto-property backing fields and
        /// the interface-typed dependencies. Because it reads Styles' own fields, any new field
        /// that matches these rules is also reset.
        /// </summary>
        private void ZeroStyles()
        {
            // Set these undefined so they'll be redefined on next use
            foreach (var z in MethodBase.GetCurrentMethod().DeclaringType.GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => !f.FieldType.IsInterface).Where(f => !f.Name.StartsWith("_") && !f.Name.StartsWith("<")))
            {
                z.SetValue(this, null);
            }
        }
    }

    public static class Thiccness
    {
        /// <summary>
        /// A factor within 0.01 of 1 returns the thickness unchanged. Otherwise each side is
        /// scaled, e.g. (10, 12) × 0.8 gives 8 left and right and 9.6 top and bottom.
        /// </summary>
        public static Thickness Multiply(this Thickness a, double b)
        {
            if (Math.Abs(b - 1) < 0.01) return a;

            return new Thickness(a.Left * b, a.Top * b, a.Right * b, a.Bottom * b);
        }
    }
}
