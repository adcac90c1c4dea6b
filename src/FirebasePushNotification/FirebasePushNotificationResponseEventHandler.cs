namespace NorreNex.FirebasePushNotification
{
    /// <summary>
    /// Firebase push notification response event handler.
    /// </summary>
    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);
}
