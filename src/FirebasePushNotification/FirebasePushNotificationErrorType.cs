namespace NorreNex.FirebasePushNotification
{
    /// <summary>
    /// Error event arg types.
    /// </summary>
    public enum FirebasePushNotificationErrorType : int
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Permission denied.
        /// </summary>
        PermissionDenied = 1,
        /// <summary>
        /// Registration failed.
        /// </summary>
        RegistrationFailed = 2,
        /// <summary>
        /// Unregistration failed.
        /// </summary>
        UnregistrationFailed = 3
    }
}
