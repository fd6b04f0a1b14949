// Stand-in for Android's notifications (Android.App.NotificationManager and friends) and AndroidX's
// NotificationCompat/NotificationManagerCompat/IconCompat: a built notification keeps its title, text,
// channel and tap intent; the manager keeps what is posted (the phone's notification shade, which the
// device prints and whose entries it taps) and the app's channels. The user has notifications on.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.App
{
    public enum NotificationPriority
    {
        Min = -2,
        Low = -1,
        Default = 0,
        High = 1,
        Max = 2,
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 0x10,
    }

    public sealed class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";
        public const string ExtraBigText = "android.bigText";

        public Bundle Extras { get; } = new();
        public string ChannelId { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public NotificationFlags Flags { get; internal set; }
        public long When { get; internal set; }
        public int Priority { get; internal set; }
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public bool CanShowBadge { get; private set; } = true;

        public void SetShowBadge(bool showBadge) => CanShowBadge = showBadge;
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new();

        private readonly List<Android.Service.Notification.StatusBarNotification> _posted = new();
        private readonly List<NotificationChannel> _channels = new();

        /// <summary>What the shade shows now, the newest last.</summary>
        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications()
        {
            lock (_posted) return _posted.ToArray();
        }

        public IList<NotificationChannel> NotificationChannels
        {
            get { lock (_channels) return _channels.ToList(); }
        }

        public bool AreNotificationsEnabled() => true;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                // A channel whose id is already registered is ignored here, whereas Android
                // updates the existing channel's name from it.
                if (_channels.All(c => c.Id != channel.Id)) _channels.Add(channel);
            }
        }

        /// <summary>Posts the notification; one with the same tag and id is replaced.</summary>
        public void Notify(string tag, int id, Notification notification)
        {
            // Nothing about the notification is checked here, while Android rejects one posted
            // without a small icon.
            lock (_posted)
            {
                _posted.RemoveAll(n => n.Tag == tag && n.Id == id);
                _posted.Add(new Android.Service.Notification.StatusBarNotification(tag, id, notification));
            }
        }

        public void Notify(int id, Notification notification) => Notify(null, id, notification);

        public void Cancel(string tag, int id)
        {
            lock (_posted) _posted.RemoveAll(n => n.Tag == tag && n.Id == id);
        }
    }
}

namespace Android.Service.Notification
{
    public sealed class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification(string tag, int id, Android.App.Notification notification)
        {
            Tag = tag;
            Id = id;
            Notification = notification;
        }

        public string Tag { get; }
        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) =>
            Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant() + "_sound");
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public sealed class IconCompat : Java.Lang.Object
    {
        private IconCompat(int resId) => ResId = resId;

        public int ResId { get; }

        public static IconCompat CreateWithResource(Context context, int resId) => new(resId);
    }
}

namespace AndroidX.Core.App
{
    using Android.App;
    using AndroidX.Core.Graphics.Drawable;

    public static class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        public sealed class BigTextStyle : Style
        {
            private string _text;

            public BigTextStyle BigText(string text)
            {
                _text = text;
                return this;
            }

            internal override void Apply(Notification notification) => notification.Extras.PutString(Notification.ExtraBigText, _text);
        }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new();
            private Style _style;

            public Builder(Context context, string channelId) => _notification.ChannelId = channelId;

            /// <summary>
            /// SetSmallIcon, SetLargeIcon, SetColor, SetVibrate, SetSound and SetShowWhen ignore
            /// their argument in this stub and store nothing on the notification, unlike
            /// NotificationCompat.Builder.
            /// </summary>
            public Builder SetSmallIcon(IconCompat icon) => this;

            public Builder SetLargeIcon(Bitmap icon) => this;

            public Builder SetColor(int argb) => this;

            public Builder SetVibrate(long[] pattern) => this;

            public Builder SetSound(Android.Net.Uri sound) => this;

            public Builder SetShowWhen(bool show) => this;

            public Builder SetContentTitle(string title)
            {
                _notification.Extras.PutString(Notification.ExtraTitle, title);
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Extras.PutString(Notification.ExtraText, text);
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                _notification.Flags = autoCancel ? _notification.Flags | NotificationFlags.AutoCancel : _notification.Flags & ~NotificationFlags.AutoCancel;
                return this;
            }

            public Builder SetWhen(long when)
            {
                _notification.When = when;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Builder SetPriority(int priority)
            {
                _notification.Priority = priority;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                _style = style;
                return this;
            }

            /// <summary>
            /// Each call returns the same Notification object, so a later setter changes what was
            /// built before, whereas NotificationCompat's Build makes a new notification each time.
            /// </summary>
            public Notification Build()
            {
                _style?.Apply(_notification);
                return _notification;
            }
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        private NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => new();

        public bool AreNotificationsEnabled() => NotificationManager.Instance.AreNotificationsEnabled();

        public IList<NotificationChannel> NotificationChannels => NotificationManager.Instance.NotificationChannels;
    }
}
