/*
 * Defines the app's standard palette by overriding AppColourSet colours with fixed values, with
 * some colours derived from others.
 */
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Style
{
    public class StandardAppColourSet : AppColourSet
    {
        public override Color Primary => Color.FromHex("#153d59");
        public override Color TextOnPrimaryColour => Color.White;
        /// <summary>
        /// Text reuses Primary, so changing Primary also changes the text colour.
        /// </summary>
        public override Color TextColour => Primary;

        public override Color Accent => Color.FromHex("#00A550");
        public override Color GreyBlue => Color.FromHex("#67776f");
        public override Color GreyWeb => Color.FromHex("#979797");

        public override Color BackgroundColour => Color.FromHex("#F4F4F4");
        public override Color CardColour => Color.White;

        public override Color SELREFENRewardsGreen => Color.FromHex("#7ab800");

        public override Color SELREFENGrass => Color.FromHex("#7AB800");
        /// <summary>
        /// Keeps the grass hue at a tenth of its alpha to give a light tint; SELREFENRedLight is
        /// derived from red the same way.
        /// </summary>
        public override Color SELREFENGrassLight => SELREFENGrass.MultiplyAlpha(0.1);
        public override Color SELREFENSun => Color.FromHex("#F37021");
        /// <summary>
        /// Unlike the other light variants, this is a fixed opaque RGB value rather than the sun
        /// colour with reduced alpha.
        /// </summary>
        public override Color SELREFENSunLight => Color.FromRgb(254, 245, 232);
        public override Color SELREFENRed => Color.FromHex("#CA2929");
        public override Color SELREFENRedLight => SELREFENRed.MultiplyAlpha(0.1);
        public override Color SELREFENOrange => Color.FromHex("#F49D1C");
    }
}
