using System.Collections.Generic;
using Android.App;
using Firebase.Messaging;

namespace NorreNex.Droid.FirebasePushNotification
{
    /// <summary>
    /// The app's Firebase messaging service: passes each data message and each new token to
    /// FirebasePushNotificationManager.
    /// </summary>
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class SFirebaseMessagingService : FirebaseMessagingService
    {
        public override void OnMessageReceived(RemoteMessage message)
        {
            var data = new Dictionary<string, object>();
            foreach (var item in message.Data)
                data[item.Key] = item.Value;

            FirebasePushNotificationManager.RegisterData(data);
        }

        public override void OnNewToken(string token)
        {
            FirebasePushNotificationManager.RegisterToken(token);
        }
    }
}
