// Stand-in for Android's android.app.PendingIntent: an intent kept by the system for later delivery. As on Android,
// two requests are the same PendingIntent when kind, request code and intent (action, component) match:
// CancelCurrent cancels the earlier one (whose Send then does nothing), UpdateCurrent replaces its extras,
// no flag keeps it as it was; Send delivers to the receiver or activity on the main thread.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
    [Flags]
    public enum PendingIntentFlags
    {
        Immutable = 0x4000000,
        UpdateCurrent = 0x8000000,
        CancelCurrent = 0x10000000,
        NoCreate = 0x20000000,
        OneShot = 0x40000000,
    }

    public sealed class PendingIntent
    {
        enum Kind { Activity, Broadcast }

        static readonly List<PendingIntent> records = new List<PendingIntent>();

        readonly Kind kind;
        readonly int requestCode;
        readonly Intent intent;
        readonly PendingIntentFlags flags;

        PendingIntent(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            this.kind = kind;
            this.requestCode = requestCode;
            this.intent = new Intent(intent);
            this.flags = flags;
        }

        bool cancelled;

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return Get(Kind.Broadcast, requestCode, intent, flags);
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return Get(Kind.Activity, requestCode, intent, flags);
        }

        static PendingIntent Get(Kind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (records)
            {
                var existing = records.Find(p => p.kind == kind && p.requestCode == requestCode && p.intent.FilterEquals(intent));
                if ((flags & PendingIntentFlags.NoCreate) != 0)
                    return existing;
                if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
                {
                    existing.CancelLocked();
                    existing = null;
                }
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                        existing.intent.ReplaceExtras(intent);
                    return existing;
                }
                var created = new PendingIntent(kind, requestCode, intent, flags);
                records.Add(created);
                return created;
            }
        }

        public void Cancel()
        {
            lock (records)
                CancelLocked();
        }

        void CancelLocked()
        {
            cancelled = true;
            records.Remove(this);
        }

        /// <summary>Delivers the intent on the main thread's next turn; a cancelled PendingIntent delivers nothing.</summary>
        public void Send()
        {
            Intent delivered;
            lock (records)
            {
                if (cancelled)
                    return;
                delivered = new Intent(intent);
                if ((flags & PendingIntentFlags.OneShot) != 0)
                    CancelLocked();
            }
            if (kind == Kind.Broadcast)
                ActivityThread.Post(() => ActivityThread.SendBroadcast(delivered));
            else
                ActivityThread.Post(() => ActivityThread.StartActivity(delivered));
        }
    }
}
