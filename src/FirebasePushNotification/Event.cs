/*
 * Defines the payloads passed with push-notification events and the shapes of notification
 * responses, categories and user actions. Each type stores its constructor arguments unchanged in
 * get-only properties, except the error type's Type, which is a public field. When the identifier
 * or category type is left out, the response types use an empty string and
 * NotificationCategoryType.Default.
 */
using System;
using System.Collections.Generic;

namespace NorreNex.FirebasePushNotification
{
  public class FirebasePushNotificationTokenEventArgs : EventArgs
  {
    public string Token { get; }

    public FirebasePushNotificationTokenEventArgs(string token)
    {
      Token = token;
    }
  }

  public class FirebasePushNotificationErrorEventArgs : EventArgs
  {
    /// <summary>
    /// A writable field, so a handler can change it after construction, unlike Message.
    /// </summary>
    public FirebasePushNotificationErrorType Type;

    public string Message { get; }

    public FirebasePushNotificationErrorEventArgs(FirebasePushNotificationErrorType type, string message)
    {
      Type = type;
      Message = message;
    }
  }

  public class FirebasePushNotificationDataEventArgs : EventArgs
  {
    /// <summary>
    /// The dictionary is stored as passed, so later changes made by the sender show through, and a
    /// null argument stays null.
    /// </summary>
    public IDictionary<string, object> Data { get; }

    public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
    {
      Data = data;
    }
  }

  /// <summary>
  /// Has the same members and defaults as NotificationResponse, but can be used as event arguments.
  /// </summary>
  public class FirebasePushNotificationResponseEventArgs : EventArgs
  {
    public string Identifier { get; }
    public IDictionary<string, object> Data { get; }
    public NotificationCategoryType Type { get; }

    public FirebasePushNotificationResponseEventArgs( IDictionary<string, object> data, string identifier = "", NotificationCategoryType type = NotificationCategoryType.Default)
    {
      Identifier = identifier;
      Data = data;
      Type = type;
    }
  }

  public class NotificationResponse
  {
    public string Identifier { get; }
    public IDictionary<string, object> Data { get; }
    public NotificationCategoryType Type { get; }

    public NotificationResponse( IDictionary<string, object> data, string identifier = "", NotificationCategoryType type = NotificationCategoryType.Default)
    {
      Identifier = identifier;
      Data = data;
      Type = type;
    }
  }

  public class NotificationUserCategory
  {
    public string Category { get; }
    public List<NotificationUserAction> Actions { get; }
    public NotificationCategoryType Type { get; }
    public NotificationUserCategory(string category, List<NotificationUserAction> actions, NotificationCategoryType type = NotificationCategoryType.Default)
    {
      Category = category;
      Actions = actions;
      Type = type;
    }

  }

  public class NotificationUserAction
  {
    public string Id { get; }

    public string Title { get; }

    public NotificationActionType Type { get; }

    public string Icon { get; }

    /// <summary>
    /// Only id and title are required; type falls back to NotificationActionType.Default and icon
    /// to an empty string.
    /// </summary>
    public NotificationUserAction( string id, string title, NotificationActionType type = NotificationActionType.Default, string icon = "")
    {
      Id = id;
      Title = title;
      Type = type;
      Icon = icon;
    }
  }
}
