namespace NorreNex.FirebasePushNotification
{
    /// <summary>
    /// Action types to be configured by RegisterForPushNotificationActions method.
    /// </summary>
    public enum NotificationActionType : int
    {
        /// <summary>
        /// Default action type.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Authentication Required action type.
        /// </summary>
        AuthenticationRequired = 1,
        /// <summary>
        /// Foreground action type.
        /// </summary>
        Foreground = 2,
        /// <summary>
        /// Destructive action type.
        /// </summary>
        Destructive = 3,
    }
}
