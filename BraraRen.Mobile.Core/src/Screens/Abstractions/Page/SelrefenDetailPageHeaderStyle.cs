namespace BraraRen.Mobile.Core.Screens.Abstractions.Page
{
    /// <summary>
    /// The header looks of SelrefenDetailPage.SetHeaderStyle: Default (accent bar, large white
    /// title), More/MoreWithoutMy (white bar, accent title, with or without the "my" artwork),
    /// Destructive (white bar, red title), the Compact ones (title beside the back button, optionally
    /// with right content and a busy indicator). Warning is the compact look with the busy indicator.
    /// </summary>
    public enum SelrefenDetailPageHeaderStyle
    {
        Default,
        More,
        MoreWithoutMy,
        Destructive,
        Compact,
        CompactWithRightContent,
        CompactWithRightContentAndBusyIndicator,
        Warning = CompactWithRightContentAndBusyIndicator
    }
}
