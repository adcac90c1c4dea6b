// Stand-in for Android's android.app.NotificationManager (the system's notification shade for this app): posted
// notifications are kept by id in posting order; Notify with a known id replaces it, Cancel/CancelAll remove,
// cancelling a group summary removes its group; Tap is what the user's tap does (AutoCancel, then ContentIntent).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.App
{
    public class NotificationManager
    {
        readonly object sync = new object();
        readonly List<KeyValuePair<int, Notification>> active = new List<KeyValuePair<int, Notification>>();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        /// <summary>The app's notification manager (one per device process).</summary>
        public static NotificationManager Instance { get; } = new NotificationManager();

        /// <summary>The notifications shown, in posting order (a replaced one keeps its place).</summary>
        public IReadOnlyList<KeyValuePair<int, Notification>> Active
        {
            get { lock (sync) return active.ToList(); }
        }

        /// <summary>Raised (on the calling thread) after every change of Active.</summary>
        public event Action Changed;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (sync)
                channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            lock (sync)
            {
                // From API 26 a notification without an existing channel is dropped, as Android does.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O && (notification.ChannelId == null || !channels.ContainsKey(notification.ChannelId)))
                {
                    Console.Error.WriteLine("NotificationService: No Channel found for id=" + id + ", channelId=" + notification.ChannelId);
                    return;
                }
                var index = active.FindIndex(p => p.Key == id);
                if (index >= 0)
                    active[index] = new KeyValuePair<int, Notification>(id, notification);
                else
                    active.Add(new KeyValuePair<int, Notification>(id, notification));
            }
            Changed?.Invoke();
        }

        public void Cancel(int id)
        {
            lock (sync)
            {
                var index = active.FindIndex(p => p.Key == id);
                if (index < 0)
                    return;
                var removed = active[index].Value;
                active.RemoveAt(index);
                // Cancelling a group summary cancels the notifications of its group too.
                if (removed.IsGroupSummary && removed.Group != null)
                    active.RemoveAll(p => p.Value.Group == removed.Group);
            }
            Changed?.Invoke();
        }

        public void CancelAll()
        {
            lock (sync)
            {
                if (active.Count == 0)
                    return;
                active.Clear();
            }
            Changed?.Invoke();
        }

        /// <summary>
        /// Stand-in for the user's tap on notification id: an AutoCancel notification is cancelled and its
        /// ContentIntent is sent. False when no such notification is shown.
        /// </summary>
        public bool Tap(int id)
        {
            Notification notification;
            lock (sync)
                notification = active.FirstOrDefault(p => p.Key == id).Value;
            if (notification == null)
                return false;
            notification.ContentIntent?.Send();
            if (notification.AutoCancel)
                Cancel(id);
            return true;
        }
    }
}
