/*
 * Ranks notification priorities from Max at 0 down to Min at 4, so lower numbers mean higher
 * priority.
 */
namespace NorreNex.FirebasePushNotification
{
	public enum NotificationPriority
	{
        Max = 0,
        High = 1,
        Default = 2,
        Low = 3,
        Min = 4
    }
}
