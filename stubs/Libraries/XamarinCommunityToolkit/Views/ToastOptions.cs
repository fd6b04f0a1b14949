// Stand-in for Xamarin.CommunityToolkit.UI.Views.Options: what a toast shows and for how long.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class ToastOptions
    {
        public static TimeSpan DefaultDuration { get; set; } = TimeSpan.FromMilliseconds(3000);

        public MessageOptions MessageOptions { get; set; } = new MessageOptions();

        public Color BackgroundColor { get; set; } = Color.Default;

        public Thickness CornerRadius { get; set; }

        public TimeSpan Duration { get; set; } = DefaultDuration;
    }

    public class MessageOptions
    {
        public string Message { get; set; } = string.Empty;

        public Font Font { get; set; } = Font.Default;

        public Color Foreground { get; set; } = Color.Default;
    }
}
