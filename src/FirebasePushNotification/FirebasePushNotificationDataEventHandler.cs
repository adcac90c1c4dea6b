namespace NorreNex.FirebasePushNotification
{
    /// <summary>
    /// Firebase push notification data event handler.
    /// </summary>
    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);
}
