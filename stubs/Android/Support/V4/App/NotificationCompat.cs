// Stand-in for the Android support library's android.support.v4.app.NotificationCompat (Builder and styles) and
// NotificationManagerCompat: builds an Android.App.Notification and posts it to the app's NotificationManager.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Android.Support.V4.App
{
    /// <summary>
    /// Builder and NotificationManagerCompat.From ignore the context passed to them. Build applies
    /// the style last given to SetStyle and copies the fields set so far into a plain Notification.
    /// Notify and Cancel go to one shared NotificationManager instance rather than to Android's
    /// system notification service.
    /// </summary>
    public class NotificationCompat
    {
        public abstract class Style
        {
            internal string bigContentTitle;
            internal string summaryText;

            internal virtual void Apply(Notification notification)
            {
                notification.BigContentTitle = bigContentTitle;
                notification.SummaryText = summaryText;
            }
        }

        public class InboxStyle : Style
        {
            readonly List<string> lines = new List<string>();

            public InboxStyle SetBigContentTitle(string title)
            {
                bigContentTitle = title;
                return this;
            }

            public InboxStyle SetSummaryText(string cs)
            {
                summaryText = cs;
                return this;
            }

            public InboxStyle AddLine(string cs)
            {
                lines.Add(cs);
                return this;
            }

            internal override void Apply(Notification notification)
            {
                base.Apply(notification);
                notification.Lines = lines.ToArray();
            }
        }

        public class BigTextStyle : Style
        {
            string bigText;

            public BigTextStyle BigText(string cs)
            {
                bigText = cs;
                return this;
            }

            public BigTextStyle SetBigContentTitle(string title)
            {
                bigContentTitle = title;
                return this;
            }

            public BigTextStyle SetSummaryText(string cs)
            {
                summaryText = cs;
                return this;
            }

            internal override void Apply(Notification notification)
            {
                base.Apply(notification);
                notification.BigText = bigText;
            }
        }

        public class Builder
        {
            readonly Notification notification = new Notification();
            Style style;

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetCategory(string category) { notification.Category = category; return this; }
            public Builder SetGroup(string groupKey) { notification.Group = groupKey; return this; }
            public Builder SetGroupSummary(bool isGroupSummary) { notification.IsGroupSummary = isGroupSummary; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetColor(int argb) { notification.Color = argb; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Bitmap icon) { notification.LargeIcon = icon; return this; }
            public Builder SetStyle(Style style) { this.style = style; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetSound(Android.Net.Uri sound) { notification.Sound = sound; return this; }
            public Builder SetPriority(int pri) { notification.Priority = pri; return this; }

            public Notification Build()
            {
                style?.Apply(notification);
                return notification.Copy();
            }
        }
    }

    public class NotificationManagerCompat
    {
        NotificationManagerCompat()
        {
        }

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public void Notify(int id, Notification notification) => NotificationManager.Instance.Notify(id, notification);

        public void Cancel(int id) => NotificationManager.Instance.Cancel(id);

        public void CancelAll() => NotificationManager.Instance.CancelAll();
    }
}
