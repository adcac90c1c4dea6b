// Stand-in for the Firebase messaging SDK (com.google.firebase.messaging): the app's FirebaseMessagingService and
// the RemoteMessage it receives; FirebaseMessagingHost delivers a data message to that service as Firebase would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;

namespace Firebase.Messaging
{
    public abstract class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        public virtual void OnNewToken(string token)
        {
        }
    }

    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = new Dictionary<string, string>(data);
            MessageId = "0:" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "%" + Guid.NewGuid().ToString("N").Substring(0, 16);
        }

        public IDictionary<string, string> Data { get; }
        public string From { get; set; }
        public string MessageId { get; }
    }

    /// <summary>Stand-in plumbing for the device: what Firebase does when a message arrives for the app.</summary>
    public static class FirebaseMessagingHost
    {
        /// <summary>The app's [Service] class deriving from FirebaseMessagingService, null when it has none.</summary>
        internal static Type ServiceType => AppPackage.Types(AppPackage.Assembly).FirstOrDefault(t =>
            typeof(FirebaseMessagingService).IsAssignableFrom(t) && !t.IsAbstract && t.IsDefined(typeof(ServiceAttribute), false));

        /// <summary>Creates the app's messaging service and calls OnMessageReceived on the main thread.</summary>
        public static void Deliver(IDictionary<string, string> data)
        {
            var message = new RemoteMessage(data);
            Run(service => service.OnMessageReceived(message));
        }

        /// <summary>Tells the app's messaging service of a new token, later on the main thread (as Firebase, not inside the caller).</summary>
        internal static void NewToken(string token)
        {
            if (ActivityThread.MainContext != null)
                ActivityThread.Post(() => Run(service => service.OnNewToken(token)));
        }

        static void Run(Action<FirebaseMessagingService> call)
        {
            var type = ServiceType;
            if (type == null)
                return;
            ActivityThread.RunOnMain(() =>
            {
                var service = (FirebaseMessagingService)Activator.CreateInstance(type, true);
                service.OnCreate();
                call(service);
                service.OnDestroy();
            });
        }
    }
}
