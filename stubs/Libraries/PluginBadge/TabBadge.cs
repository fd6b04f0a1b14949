// Stand-in for Plugin.Badge: the TabBadge attached properties a tab page carries (badge text, i.e.
// the count, its colours and position), set by the app; nothing reads them back.
using Xamarin.Forms;

namespace Plugin.Badge.Abstractions
{
    /// <summary>
    /// This stub's BadgePosition has just two values, while Plugin.Badge's enum also has positions
    /// such as top left, bottom left and centre.
    /// </summary>
    public enum BadgePosition
    {
        PositionTopRight,
        PositionBottomRight,
    }

    public static class TabBadge
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.CreateAttached("BadgeText", typeof(string), typeof(TabBadge), default(string));

        public static readonly BindableProperty BadgeColorProperty =
            BindableProperty.CreateAttached("BadgeColor", typeof(Color), typeof(TabBadge), Color.Default);

        public static readonly BindableProperty BadgeTextColorProperty =
            BindableProperty.CreateAttached("BadgeTextColor", typeof(Color), typeof(TabBadge), Color.Default);

        public static readonly BindableProperty BadgePositionProperty =
            BindableProperty.CreateAttached("BadgePosition", typeof(BadgePosition), typeof(TabBadge), BadgePosition.PositionTopRight);

        public static void SetBadgeText(BindableObject view, string value) => view.SetValue(BadgeTextProperty, value);

        public static void SetBadgeColor(BindableObject view, Color value) => view.SetValue(BadgeColorProperty, value);

        public static void SetBadgeTextColor(BindableObject view, Color value) => view.SetValue(BadgeTextColorProperty, value);

        public static void SetBadgePosition(BindableObject view, BadgePosition value) => view.SetValue(BadgePositionProperty, value);
    }
}
