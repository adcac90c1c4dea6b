// Stand-in for Android's android.app.Notification and NotificationChannel: what a built notification shows and does
// when tapped, and the channels the app creates (API 26+ posts only to an existing channel).
using Android.Graphics;

namespace Android.App
{
    public class Notification
    {
        /// <summary>
        /// Texts are plain properties here that only this assembly sets, unlike Android, which
        /// keeps them in the notification's extras and lets any code assign public fields such as
        /// contentIntent.
        /// </summary>
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public string Group { get; internal set; }
        public bool IsGroupSummary { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public string BigContentTitle { get; internal set; }
        public string SummaryText { get; internal set; }
        public string BigText { get; internal set; }
        public string[] Lines { get; internal set; } = new string[0];
        public string ChannelId { get; internal set; }
        public int SmallIcon { get; internal set; }
        public Bitmap LargeIcon { get; internal set; }
        public int Color { get; internal set; }
        public string Category { get; internal set; }
        public int Priority { get; internal set; }
        public Android.Net.Uri Sound { get; internal set; }

        internal Notification Copy() => (Notification)MemberwiseClone();
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public enum NotificationVisibility
    {
        Secret = -1,
        Private = 0,
        Public = 1,
    }

    public class NotificationChannel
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
        public bool ShouldVibrate { get; private set; }
        public NotificationVisibility LockscreenVisibility { get; set; }

        public void EnableVibration(bool vibration)
        {
            ShouldVibrate = vibration;
        }
    }
}
