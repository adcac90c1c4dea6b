/*
 * Posts chat-message notifications on Android and keeps them stacked under one group. Static
 * counters are shared with NotificationBroadcastReceiver, which decrements Count when a message
 * notification is tapped. Each Show posts an individual notification whose tap broadcast carries
 * the friend's details. Once more than one message is pending, it also posts or refreshes a
 * summary under the fixed id 0. Constructing an instance registers the notification channel on
 * Android O and later, which the builders below rely on.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Plugin.CurrentActivity;
using NorreNex.Droid.LocalNotifications;
using NorreNex.LocalNotifications;
using NorreNex.utils;
using NorreNex.WebSockets;
using Xamarin.Forms;
using Application = Android.App.Application;
using Color = Android.Graphics.Color;

[assembly: Dependency(typeof(LocalNotificationsImplementation))]
namespace NorreNex.Droid.LocalNotifications
{
    public class LocalNotificationsImplementation: ILocalNotifications
    {
        /// <summary>
        /// The same string serves as the group key and as the channel's user-visible name.
        /// </summary>
        const String GROUP_KEY_NORRENEX = "norrenex";
        const String LOCAL_NOTIFICATION_CHANNEL_ID = "LocalNotificationChannelId";
        public static Int32 NotificationIconId { get; set; }
        /// <summary>
        /// Last id handed to an individual notification; it only grows, so message ids are 1, 2, 3
        /// and so on.
        /// </summary>
        public static Int32 NotificationId { get; set; }
        /// <summary>
        /// Number of message notifications believed to be on screen. It drives whether the summary
        /// is shown and the count in its title.
        /// </summary>
        public static Int32 Count { get; set; }

        public LocalNotificationsImplementation()
        {

            if(Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // High importance lets the notification show as a heads-up. Re-creating a channel
                // with an existing id does not duplicate it, so repeated construction is harmless.
                NotificationChannel channel = new NotificationChannel(LOCAL_NOTIFICATION_CHANNEL_ID, GROUP_KEY_NORRENEX, NotificationImportance.High);
                channel.EnableVibration(true);
                channel.LockscreenVisibility = NotificationVisibility.Public;

                NotificationManager notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        /// <summary>
        /// Removes a single notification and lowers the pending count by one.
        /// </summary>
        public void Cancel(Int32 id)
        {
            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
            notificationManager.Cancel(id);
            Count--;
        }

        public void Show(String title, String body, Friend friend, Int32 id = 0)
        {
            // The count is raised before the summary check below. Worked case: the first Show
            // leaves Count at 1 and posts no summary; the second makes it 2 and posts a summary
            // titled with 2.
            Count++;

            // These extras are read back by NotificationBroadcastReceiver under the same keys, so
            // the names must stay in step.
            Intent intent = new Intent(Android.App.Application.Context, typeof(NotificationBroadcastReceiver));
            intent.PutExtra("name", friend.Name);
            intent.PutExtra("nick", friend.Nick);
            intent.PutExtra("userId", friend.UserId);
            intent.PutExtra("phone", friend.Phone);


            // Pre-increment gives each message its own id starting at 1, keeping it clear of the
            // summary's id 0; the id is also the request code, so each notification keeps its own
            // pending intent and friend.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(Application.Context, ++NotificationId, intent, PendingIntentFlags.CancelCurrent);

                NotificationCompat.Builder builder = new NotificationCompat.Builder(Application.Context, LOCAL_NOTIFICATION_CHANNEL_ID)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetCategory("msg")
                .SetGroup(GROUP_KEY_NORRENEX)
                .SetGroupSummary(false)
                .SetAutoCancel(true)
                .SetColor(Color.ParseColor(Colors.Blu).ToArgb())
                .SetSmallIcon(GetNotificationIcon())
                .SetContentIntent(pendingIntent);

#pragma warning disable CS0618
            // From Android O on, sound comes from the channel. Older versions need it set on each
            // notification.
            if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));
            }
#pragma warning restore CS0618

            NotificationManager notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

            notificationManager.Notify(NotificationId, builder.Build());

            if(Count > 1)
            {

                // The app icon is decoded into a bitmap for the summary's large icon.
                Bitmap icon = BitmapFactory.DecodeResource(Application.Context.Resources,GetNotificationIcon());
                Intent groupIntent = new Intent(Android.App.Application.Context, typeof(GroupNotificationBroadcastReceiver));

                // Request code 0 matches the summary's notification id. CancelCurrent replaces any
                // earlier summary intent.
                PendingIntent groupPendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, groupIntent, PendingIntentFlags.CancelCurrent);

                // The summary repeats the latest message body and shows the current Count in its
                // expanded title.
                NotificationCompat.Builder groupBuilder = new NotificationCompat.Builder(Application.Context, LOCAL_NOTIFICATION_CHANNEL_ID)
                .SetContentTitle("NorreNex")
                .SetSmallIcon(GetNotificationIcon())
                .SetLargeIcon(icon)
                .SetContentText(body)
                .SetStyle(new NotificationCompat.InboxStyle().SetBigContentTitle(Count.ToString() + " nuovi messaggi").SetSummaryText("Premi per visualizzare"))
                .SetCategory("msg")
                .SetGroup(GROUP_KEY_NORRENEX)
                .SetColor(Color.ParseColor(Colors.Blu).ToArgb())
                .SetGroupSummary(true)
                .SetAutoCancel(true)
                .SetContentIntent(groupPendingIntent);
                // Posting again under id 0 updates the single existing summary rather than adding
                // a new one.
                notificationManager.Notify(0, groupBuilder.Build());
            }
        }

        /// <summary>
        /// Lollipop and later use the dedicated status-bar drawable; older versions fall back to
        /// the regular app icon.
        /// </summary>
        private Int32 GetNotificationIcon()
        {
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                return Resource.Drawable.ic_stat_ic_notification;
            }
            else
            {
                return Resource.Drawable.Icon;
            }
        }

        /// <summary>
        /// Returns the launch intent of this app's own package, built from the package manager.
        /// </summary>
        public static Intent GetLauncherActivity()
        {
            var packageName = Application.Context.PackageName;
            return Application.Context.PackageManager.GetLaunchIntentForPackage(packageName);
        }

        /// <summary>
        /// Clears every notification from this app and resets the counter so the next Show starts
        /// without a summary.
        /// </summary>
        public void CancelAll()
        {
            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);

            notificationManager.CancelAll();
            Count = 0;
        }
    }
}
