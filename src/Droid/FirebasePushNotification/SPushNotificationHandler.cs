using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using NorreNex.FirebasePushNotification;
using NorreNex.utils;
using Color = Android.Graphics.Color;

namespace NorreNex.Droid.FirebasePushNotification
{
    /// <summary>
    /// Shows each push message as a notification; tapping it starts MainActivity with the sender's
    /// userId, so the app opens on that chat. The message data: sendid (the sender's userid), name
    /// (the sender's name, the title) and msg (the text).
    /// </summary>
    public class SPushNotificationHandler : IPushNotificationHandler
    {
        /// <summary>
        /// Each notification gets its own id and request code, counting down from -1 so that they
        /// never meet the ids of LocalNotificationsImplementation (0 and up).
        /// </summary>
        private static int lastNotificationId;

        public void OnError(string error)
        {
            System.Diagnostics.Debug.WriteLine(error);
        }

        /// <summary>
        /// The chat is opened by MainActivity from the intent's userId, so nothing is left to do.
        /// </summary>
        public void OnOpened(NotificationResponse response)
        {
        }

        public void OnReceived(IDictionary<string, object> parameters)
        {
            var sendId = GetValue(parameters, "sendid");
            var notificationId = Interlocked.Decrement(ref lastNotificationId);
            var context = Application.Context;

            Intent intent = new Intent(context, typeof(MainActivity));
            foreach (var item in parameters)
                intent.PutExtra(item.Key, item.Value?.ToString());
            intent.PutExtra("userId", sendId);

            PendingIntent pendingIntent = PendingIntent.GetActivity(context, notificationId, intent, PendingIntentFlags.UpdateCurrent);

            NotificationCompat.Builder builder = new NotificationCompat.Builder(context, FirebasePushNotificationManager.DefaultNotificationChannelId)
                .SetContentTitle(GetValue(parameters, "name"))
                .SetContentText(GetValue(parameters, "msg"))
                .SetCategory("msg")
                .SetAutoCancel(true)
                .SetColor(Color.ParseColor(Colors.Blu).ToArgb())
                .SetSmallIcon(Resource.Drawable.ic_stat_ic_notification)
                .SetContentIntent(pendingIntent);

            NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            notificationManager.Notify(notificationId, builder.Build());
        }

        private static string GetValue(IDictionary<string, object> parameters, string key)
        {
            return parameters.TryGetValue(key, out var value) ? value?.ToString() : string.Empty;
        }
    }
}
