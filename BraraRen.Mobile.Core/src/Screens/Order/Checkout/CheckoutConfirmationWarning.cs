/*
 * Holds one confirmation warning: an icon glyph string plus its text.
 */
namespace BraraRen.Mobile.Core.Screens.Order.Checkout
{
	public record CheckoutConfirmationWarning
	{
		public string Icon { get; set; } = "\uf06a";
		public string Text { get; set; } = "";
	}
}
