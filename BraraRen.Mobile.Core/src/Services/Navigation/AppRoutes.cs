namespace BraraRen.Mobile.Core.Services.Navigation
{
    /// <summary>
    /// Route names used by more than one screen. A route segment is the registered page's class
    /// name, so each constant holds the name of the page it leads to.
    /// </summary>
    public static class AppRoutes
    {
        /// <summary>
        /// Detail pages pushed onto the current stack to view one item (a script group, a photo of
        /// a paper script).
        /// </summary>
        public static class SceneViewerPathing
        {
            public const string ScriptGroupDetailPage = nameof(ScriptGroupDetailPage);
            public const string ViewPhotoScriptPage = nameof(ViewPhotoScriptPage);
            public const string ViewPhotoScriptPageOutsideOfTabbar = nameof(ViewPhotoScriptPageOutsideOfTabbar);
        }
    }
}
