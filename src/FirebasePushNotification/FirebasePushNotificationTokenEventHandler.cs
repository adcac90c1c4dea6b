namespace NorreNex.FirebasePushNotification
{
    /// <summary>
    /// Firebase push notification token event handler.
    /// </summary>
    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);
}
