namespace BraraRen.Mobile.Core.Style;

/// <summary>
/// Base class containing the colours for the application. Use the <seealso cref="ApplyThemeAttribute"/> to override colours for specific
/// pages and views.
/// </summary>
public abstract class AppColourSet : IAppColourSet
{
    // A set that overrides none of these shows Xamarin.Forms' default colour for it.
    public virtual Color Primary => Color.Default;
    public virtual Color TextOnPrimaryColour => Color.Default;
    public virtual Color TextColour => Color.Default;
    public virtual Color Accent => Color.Default;
    public virtual Color GreyBlue => Color.Default;
    public virtual Color GreyWeb => Color.Default;
    public virtual Color BackgroundColour => Color.Default;
    public virtual Color CardColour => Color.Default;
    public virtual Color SELREFENRewardsGreen => Color.Default;
    public virtual Color SELREFENGrass => Color.Default;
    public virtual Color SELREFENGrassLight => Color.Default;
    public virtual Color SELREFENSun => Color.Default;
    public virtual Color SELREFENSunLight => Color.Default;
    public virtual Color SELREFENRed => Color.Default;
    public virtual Color SELREFENRedLight => Color.Default;
    public virtual Color SELREFENOrange => Color.Default;
}
