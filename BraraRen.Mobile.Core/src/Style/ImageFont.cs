namespace BraraRen.Mobile.Core.Style
{
	/// <summary>
	/// FontAwesome 6 glyphs used as images, drawn with one of the fa6 fonts in Fonts.
	/// </summary>
	public static class ImageFont
	{
		public const char ChevronDown = '\uF078';
		public const char ChevronUp = '\uF077';
	}
}
