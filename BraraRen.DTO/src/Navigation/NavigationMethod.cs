namespace BraraRen.DTO.Navigation
{
    /// <summary>
    /// Enumerates ways that the app can be told to handle/process a navigation request.
    /// </summary>
    public enum NavigationMethod
    {
        /// <summary>Indicates that the app should push the view specified by the target when handling the navigation request.</summary>
        Push,

        /// <summary>Indicates that the app should modally show the view specified by the target when handling the navigation request.</summary>
        Modal,

        /// <summary>Indicates that the app should launch the URl specified by the target when handling the navigation request.</summary>
        LaunchUrl,

        /// <summary>Indicates that the app should select the tab specified by the target when handling the navigation request.</summary>
        SelectTab,

        /// <summary>The app's names for the same methods: a parked push tap with a URL opens it in the embedded browser.</summary>
        EmbeddedBrowser = LaunchUrl,
        External = LaunchUrl,
        Tab = SelectTab
    }
}
