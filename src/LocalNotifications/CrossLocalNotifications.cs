/*
 * Hands out a single local-notifications implementation, the Android
 * LocalNotificationsImplementation, built lazily on the first read of Current; Current throws
 * NotImplementedException if the factory returned null.
 */
using System;

namespace NorreNex.LocalNotifications
{
  /// <summary>
  /// Cross platform LocalNotifications implemenations
  /// </summary>
  public class CrossLocalNotifications
  {
    /// <summary>
    /// Gets the current LocalNotifications implementation for the application
    /// </summary>
    public static ILocalNotifications Current
    {
      get
      {
        var ret = _notifier.Value;
        if (ret == null)
        {
          throw NotImplementedInReferenceAssembly();
        }
        return ret;
      }
    }

    static ILocalNotifications CreateNotifier() =>
    new Droid.LocalNotifications.LocalNotificationsImplementation();

    internal static Exception NotImplementedInReferenceAssembly() =>
      new NotImplementedException();

    /// <summary>
    /// Declared after the members that use it, but as a static initializer it runs before Current
    /// is first read; PublicationOnly does not cache an exception thrown by the factory.
    /// </summary>
    static Lazy<ILocalNotifications> _notifier = new Lazy<ILocalNotifications>(CreateNotifier, System.Threading.LazyThreadSafetyMode.PublicationOnly);
  }
}
