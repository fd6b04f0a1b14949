/*
 * Shared font family name constants, so styles refer to each font by one string.
 */
namespace BraraRen.Mobile.Core.Style
{
	public static class Fonts
	{
		public const string Regular = "Regular";
		public const string Semibold = "Semibold";
		public const string Bold = "Bold";
		public const string FontAwesome = "fa6-regular";
		public const string FontAwesomeSolid = "fa6-solid";
		public const string FontAwesomeThin = "fa6-thin";
		public const string FA6Light = "fa6-light";
		public const string FontAwesomeBrands = "fa6-brands";
		/// <summary>
		/// Font name used for rendering barcode text.
		/// </summary>
		public const string Barcode = "LibreBarcode39-Regular";
	}
}
