namespace BraraRen.Mobile.Core.Localisation
{
    /// <summary>
    /// Keys of the app's translatable texts; LocalisationHelper.Get turns a key into the text shown.
    /// </summary>
    public static class LocalisationResources
    {
        public const string AddAdded = nameof(AddAdded);
        public const string HideScriptOnMySL = nameof(HideScriptOnMySL);
        public const string HideScriptOnMySLSub = nameof(HideScriptOnMySLSub);
        public const string OtherScript = nameof(OtherScript);
        public const string MultipleScript = nameof(MultipleScript);
        public const string ViewAll = nameof(ViewAll);
    }
}
