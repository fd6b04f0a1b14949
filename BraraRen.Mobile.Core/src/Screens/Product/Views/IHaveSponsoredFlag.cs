namespace BraraRen.Mobile.Core.Screens.Product.Views
{
	/// <summary>
	/// An item that may be a sponsored (paid) placement; search result rows bind the "Sponsored"
	/// label's opacity to it.
	/// </summary>
	public interface IHaveSponsoredFlag
	{
		bool IsSponsored { get; }
	}
}
