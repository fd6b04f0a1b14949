namespace BraraRen.Mobile.Core.Style;

/// <summary>
/// The colours views read through Styles.AppColours.
/// </summary>
public interface IAppColourSet
{
    Color Primary { get; }
    Color Accent { get; }
    Color GreyBlue { get; }
    Color GreyWeb { get; }
    Color BackgroundColour { get; }
    Color CardColour { get; }
    Color SELREFENGrass { get; }
    Color SELREFENSun { get; }
    Color SELREFENRed { get; }
}
