/*
 * Maps each button style to a background, text and border colour from the shared app colours, and
 * applies that colour set to a Xamarin.Forms button, either animated through ColorTo or at once.
 * Both methods return the same button so calls can be chained.
 */
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using BraraRen.Mobile.Core.Style;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Extensions;

public static class ButtonStyleExtensions
{
	/// <summary>
	/// Animates the transition between states
	/// </summary>
	public static async Task<Button> SetState(this Button b, SelrefenButtonState state)
	{
		// The text changes right away; only the colours are animated.
		var (style, text) = state;
		b.Text = text;

		var colours = Styles.Instance.AppColours;

		// A style outside these four arms throws SwitchExpressionException.
		var (bg, tc, bc) = style switch
		{
			SelrefenButtonStyle.Primary => (colours.Accent, colours.CardColour, colours.Accent),
			SelrefenButtonStyle.Secondary => (colours.CardColour, colours.Accent, colours.Accent),
			SelrefenButtonStyle.Disabled => (colours.GreyWeb, colours.GreyBlue, colours.GreyWeb),
			SelrefenButtonStyle.Destructive => (colours.SELREFENRed, colours.CardColour, colours.SELREFENRed)
		};

		b.BorderWidth = 1;

		// The three colour transitions run together, and the task ends once all three have
		// finished.
		await Task.WhenAll(b.ColorTo(b.BackgroundColor, bg, x => b.BackgroundColor = x),
			b.ColorTo(b.TextColor, tc, x => b.TextColor = x),
			b.ColorTo(b.BorderColor, bc, x => b.BorderColor = x));

		return b;
	}

	public static Button SetStyle(this Button b, SelrefenButtonStyle style)
	{
		var colours = Styles.Instance.AppColours;

		var (bg, tc, bc) = style switch
		{
			SelrefenButtonStyle.Primary => (colours.Accent, colours.CardColour, colours.Accent),
			SelrefenButtonStyle.Secondary => (colours.CardColour, colours.Accent, colours.Accent),
			SelrefenButtonStyle.Disabled => (colours.GreyWeb, colours.GreyBlue, colours.GreyWeb),
			SelrefenButtonStyle.Destructive => (colours.SELREFENRed, colours.CardColour, colours.SELREFENRed)
		};

		b.BorderWidth = 1;
		b.BackgroundColor = bg;
		b.TextColor = tc;
		b.BorderColor = bc;

		return b;
	}
}
