// Stand-in for Android's android.content.Intent: the component (a class of the app) or action, string extras and
// launch flags; FilterEquals is Android's matching of intents (action and component, extras ignored).
using System;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTask = 0x8000,
        ClearTop = 0x4000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
    }

    public class Intent
    {
        Bundle extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
        }

        /// <summary>A copy, as Android's Intent(Intent) (used where Android would parcel the intent).</summary>
        public Intent(Intent other)
        {
            ComponentType = other.ComponentType;
            Action = other.Action;
            Flags = other.Flags;
            extras = other.extras == null ? null : new Bundle(other.extras);
        }

        /// <summary>The class of the app the intent names (stand-in for the ComponentName).</summary>
        public Type ComponentType { get; set; }

        public string Action { get; set; }

        public ActivityFlags Flags { get; private set; }

        /// <summary>A copy of the extras, null when there are none (as on Android).</summary>
        public Bundle Extras => extras == null ? null : new Bundle(extras);

        public Intent PutExtra(string name, string value)
        {
            if (extras == null)
                extras = new Bundle();
            extras.PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name) => extras?.GetString(name);

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        /// <summary>Android's filterEquals: same action and component; extras and flags do not count.</summary>
        internal bool FilterEquals(Intent other)
        {
            return other != null && other.Action == Action && other.ComponentType == ComponentType;
        }

        internal void ReplaceExtras(Intent from)
        {
            extras = from.extras == null ? null : new Bundle(from.extras);
        }

        public override string ToString()
        {
            return "Intent { " + (Action != null ? "act=" + Action + " " : "") + (ComponentType != null ? "cmp=" + ComponentType.FullName + " " : "") + "}";
        }
    }

    /// <summary>Stand-in for android.content.BroadcastReceiver: created for each broadcast that names it.</summary>
    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}
