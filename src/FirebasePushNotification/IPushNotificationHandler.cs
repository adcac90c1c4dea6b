using System.Collections.Generic;

namespace NorreNex.FirebasePushNotification
{
    /// <summary>
    /// Handler for push notifications.
    /// </summary>
    public interface IPushNotificationHandler
    {
        /// <summary>
        /// When implemented, it will receive the arguments of the error to be handled.
        /// </summary>
        /// <param name="error">Error message.</param>
        void OnError(string error);

        /// <summary>
        /// When implemented, it will receive the notification that should be handled.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        void OnReceived(IDictionary<string, object> parameters);

        /// <summary>
        /// When implemented, it will receive the notification when the user clicks the notification.
        /// </summary>
        /// <param name="response">Notification payload.</param>
        void OnOpened(NotificationResponse response);
    }
}
