namespace BraraRen.Mobile.Core.Resources.Images
{
	/// <summary>
	/// Registered alias names of the FontAwesome 6 icon fonts (the same names as in Style.Fonts).
	/// </summary>
	public static class Fa6FontFamily
	{
		public const string Regular = Fonts.FontAwesome;
		public const string Solid = Fonts.FontAwesomeSolid;
	}
}
