/*
 * Hands out a single push-notification implementation for the app, created lazily on the first
 * read of Current; the factory always builds the Android FirebasePushNotificationManager. Current
 * throws NotImplementedException if the Lazy is missing or has produced null.
 */
using System;

namespace NorreNex.FirebasePushNotification
{
  /// <summary>
  /// Cross platform PushNotification implemenations.
  /// </summary>
  public class CrossFirebasePushNotification
  {
    /// <summary>
    /// With PublicationOnly, threads that race may each run the factory and the first result is
    /// kept; an exception from the factory is not cached, so a later access tries again.
    /// </summary>
    private static Lazy<IFirebasePushNotification> Implementation = new Lazy<IFirebasePushNotification>(() => CreateFirebasePushNotification(),  System.Threading.LazyThreadSafetyMode.PublicationOnly);

    /// <summary>
    /// Gets the current FirebasePushNotification implementation for the application
    /// </summary>
    public static IFirebasePushNotification Current
    {
      get
      {
        if (Implementation != null && Implementation.Value != null)
        {
          return Implementation.Value;
        }
        throw NotImplementedInReferenceAssembly();
      }

    }

    private static IFirebasePushNotification CreateFirebasePushNotification()
    {
      return new global::NorreNex.Droid.FirebasePushNotification.FirebasePushNotificationManager();
    }

    internal static Exception NotImplementedInReferenceAssembly()
    {
      return new NotImplementedException("This functionality is not implemented in the portable version of this assembly. You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
    }
  }
}
