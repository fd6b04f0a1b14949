namespace BraraRen.Mobile.Core.Style
{
    /// <summary>
    /// The aliases under which the text fonts are registered with the platform.
    /// </summary>
    public static class FontsRegistration
    {
        public const string Regular = Fonts.Regular;
        public const string Bold = Fonts.Bold;
    }
}
