/*
 * An ImageButton preset as a white, left-aligned chevron-left font icon whose glyph and colour can
 * be changed later.
 */
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Controls;

public class BackButton : ImageButton
{
	public BackButton()
	{
		base.Source = new FontImageSource {FontFamily = "fa6-solid", Glyph = "chevron-left", Size = 22, Color = Color.White};
		base.Padding = 5;
		base.Margin = new Thickness(0, 0, 10, 0);
		base.BackgroundColor = Color.Transparent;
		base.HorizontalOptions = LayoutOptions.Start;
	}

	/// <summary>
	/// Both setters assume Source is still the FontImageSource set in the constructor.
	/// </summary>
	public void SetGlyph(string glyph)
	{
		(base.Source as FontImageSource).Glyph = glyph;
	}
	
	public void SetTextColour(Color colour)
	{
		((FontImageSource)base.Source).Color = colour;
	}
}
