namespace NorreNex.FirebasePushNotification
{
    /// <summary>
    /// Interface for FirebasePushNotification
    /// </summary>
    public interface IFirebasePushNotification
    {
        /// <summary>
        /// The device's push token, sent to the server when subscribing to the push service.
        /// </summary>
        string Token { get; }

        /// <summary>
        /// Raised when a new token is obtained.
        /// </summary>
        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        /// <summary>
        /// Raised with the data of each push message received.
        /// </summary>
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        /// <summary>
        /// Raised when the user taps a push notification.
        /// </summary>
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        /// <summary>
        /// Raised when the user dismisses a push notification.
        /// </summary>
        event FirebasePushNotificationDataEventHandler OnNotificationDeleted;
    }
}
