/*
 * Lists the notification category kinds: default, custom and dismiss, numbered 0 to 2.
 */
namespace NorreNex.FirebasePushNotification
{
	public enum NotificationCategoryType
	{
        Default = 0,
        Custom = 1,
        Dismiss = 2,
    }
}
