/*
 * Receives the broadcast fired when the grouped summary notification is tapped and forwards it to
 * shared code as a MessagingCenter message with no payload. Subscribers must listen on the same
 * key.
 */
using Android.App;
using Android.Content;
using Xamarin.Forms;

namespace NorreNex.Droid.LocalNotifications
{
    [BroadcastReceiver(Enabled = true, Label = "Local Group Notifications Receiver")]
    public class GroupNotificationBroadcastReceiver : BroadcastReceiver
    {
        public const string LocalNotificationKey = "LocalGroupNotification";
        public override void OnReceive(Context context, Intent intent)
        {
            MessagingCenter.Send<GroupNotificationBroadcastReceiver>(this,
                LocalNotificationKey);
        }
    }
}
