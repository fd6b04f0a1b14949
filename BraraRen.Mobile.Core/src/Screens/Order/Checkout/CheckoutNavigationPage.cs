/*
 * Gives checkout its own navigation page type, adding no behavior.
 */
using BraraRen.Mobile.Core.Controls.NavigationPage;

namespace BraraRen.Mobile.Core.Screens.Order.Checkout;

public class CheckoutNavigationPage : BraraRenNavigationPage
{
	public CheckoutNavigationPage() : base ()
	{
		
	}
}
