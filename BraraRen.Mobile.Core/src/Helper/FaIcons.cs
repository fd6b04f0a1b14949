namespace BraraRen.Mobile.Core.Helper
{
    /// <summary>
    /// FontAwesome 6 glyphs, drawn with one of the fa6 fonts (Style.Fonts).
    /// </summary>
    public static class FaIcons
    {
        public const char Check = '\uF00C';
    }
}
