/*
 * Declares the app's style set: an implicit resource dictionary, typed base styles, a settable
 * colour set, three scaling multipliers and a font-size scaling method.
 */
using Xamarin.CommunityToolkit.Markup;

namespace BraraRen.Mobile.Core.Style
{
	public interface IStyles
	{
		ResourceDictionary Implicit { get; }

		Xamarin.CommunityToolkit.Markup.Style<Button> Button { get; }
		Xamarin.CommunityToolkit.Markup.Style<Page> BasePage { get; }
		AppColourSet AppColours { get; set; }

		double FontSizeMultiplier { get; }
		double ScaleMultiplier { get; }
		double SpacingMultiplier { get; }
		Xamarin.CommunityToolkit.Markup.Style<Label> BaseLabel { get; }

		double GetScaledFontSize(double input);
	}
}
