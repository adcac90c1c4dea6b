/*
 * Handles a tap on a single message notification. It decrements the shared pending count, rebuilds
 * the Friend from the extras that LocalNotificationsImplementation.Show attached, and publishes it
 * through MessagingCenter under LocalNotificationKey, so shared code can react to the chosen
 * friend.
 */
using Android.App;
using Android.Content;
using NorreNex.WebSockets;
using Xamarin.Forms;

namespace NorreNex.Droid.LocalNotifications
{
    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Receiver")]
    public class NotificationBroadcastReceiver : BroadcastReceiver
    {
        public const string LocalNotificationKey = "LocalNotification";
        public override void OnReceive(Context context, Intent intent)
        {
            // The tapped notification auto-cancels, so it no longer counts toward the group
            // summary total.
            LocalNotificationsImplementation.Count--;

            var name = intent.Extras.GetString("name");
            var nick = intent.Extras.GetString("nick");
            var userId = intent.Extras.GetString("userId");
            var phone = intent.Extras.GetString("phone");

            // Only these four fields travel through the intent. Any other Friend data is not
            // restored here.
            var friend = new Friend()
            {
                Name = name, Nick = nick, UserId = userId, Phone = phone
            };

            MessagingCenter.Send<NotificationBroadcastReceiver, Friend>(this,
                LocalNotificationKey, friend);
        }
    }
}
