namespace NorreNex.FirebasePushNotification
{
    /// <summary>
    /// Firebase push notification error event handler.
    /// </summary>
    public delegate void FirebasePushNotificationErrorEventHandler(object source, FirebasePushNotificationErrorEventArgs e);
}
