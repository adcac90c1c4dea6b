using System.Collections.Generic;
using Android.App;
using Android.Content;
using Firebase.Iid;
using NorreNex.FirebasePushNotification;

namespace NorreNex.Droid.FirebasePushNotification
{
    /// <summary>
    /// Android push notifications: keeps the device's Firebase token, hands each received message
    /// to the app's handler and reports the tapped notifications. The state is static, so every
    /// instance, such as CrossFirebasePushNotification.Current, shares it.
    /// </summary>
    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        private static Context _context;
        private static IPushNotificationHandler _pushNotificationHandler;
        private static bool _createDefaultNotificationChannel;
        private static string _token = string.Empty;

        private static FirebasePushNotificationTokenEventHandler _onTokenRefresh;
        private static FirebasePushNotificationDataEventHandler _onNotificationReceived;
        private static FirebasePushNotificationResponseEventHandler _onNotificationOpened;
        private static FirebasePushNotificationDataEventHandler _onNotificationDeleted;

        /// <summary>
        /// Channel of the push notifications from API 26; MainApplication may change them after
        /// Initialize, so the channel is created when the first message arrives.
        /// </summary>
        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";
        public static string DefaultNotificationChannelName { get; set; } = "General";

        public string Token => _token;

        public event FirebasePushNotificationTokenEventHandler OnTokenRefresh
        {
            add { _onTokenRefresh += value; }
            remove { _onTokenRefresh -= value; }
        }

        public event FirebasePushNotificationDataEventHandler OnNotificationReceived
        {
            add { _onNotificationReceived += value; }
            remove { _onNotificationReceived -= value; }
        }

        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened
        {
            add { _onNotificationOpened += value; }
            remove { _onNotificationOpened -= value; }
        }

        /// <summary>
        /// Never raised: the notifications carry no delete intent.
        /// </summary>
        public event FirebasePushNotificationDataEventHandler OnNotificationDeleted
        {
            add { _onNotificationDeleted += value; }
            remove { _onNotificationDeleted -= value; }
        }

        /// <summary>
        /// Called once by the application. With autoRegistration the token Firebase holds for this
        /// device is taken at once. resetToken would ask Firebase for a new token, which Firebase
        /// here cannot do, so it is not used (the app passes false).
        /// </summary>
        public static void Initialize(Context context, IPushNotificationHandler pushNotificationHandler, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            _context = context;
            _pushNotificationHandler = pushNotificationHandler;
            _createDefaultNotificationChannel = createDefaultNotificationChannel;

            if (autoRegistration)
                RegisterToken(FirebaseInstanceId.Instance.Token);
        }

        /// <summary>
        /// Keeps the token and raises OnTokenRefresh with it.
        /// </summary>
        internal static void RegisterToken(string token)
        {
            _token = token;
            _onTokenRefresh?.Invoke(CrossFirebasePushNotification.Current, new FirebasePushNotificationTokenEventArgs(token));
        }

        /// <summary>
        /// A data message from Firebase: the handler shows it, then OnNotificationReceived is
        /// raised.
        /// </summary>
        internal static void RegisterData(IDictionary<string, object> data)
        {
            CreateDefaultNotificationChannel();
            _pushNotificationHandler?.OnReceived(data);
            _onNotificationReceived?.Invoke(CrossFirebasePushNotification.Current, new FirebasePushNotificationDataEventArgs(data));
        }

        /// <summary>
        /// Called by the activity with the intent that started it. Only a tapped notification's
        /// intent has extras (the launcher's has none); its data goes to the handler's OnOpened
        /// and to OnNotificationOpened.
        /// </summary>
        public static void ProcessIntent(Activity activity, Intent intent)
        {
            var extras = intent?.Extras;
            if (extras == null)
                return;

            var data = new Dictionary<string, object>();
            foreach (var key in extras.KeySet())
                data[key] = extras.GetString(key);

            _pushNotificationHandler?.OnOpened(new NotificationResponse(data));
            _onNotificationOpened?.Invoke(CrossFirebasePushNotification.Current, new FirebasePushNotificationResponseEventArgs(data));
        }

        /// <summary>
        /// Channels exist from API 26; creating one that exists only updates its name.
        /// </summary>
        private static void CreateDefaultNotificationChannel()
        {
            if (!_createDefaultNotificationChannel || Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.O)
                return;

            var channel = new NotificationChannel(DefaultNotificationChannelId, DefaultNotificationChannelName, NotificationImportance.High);
            var notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
