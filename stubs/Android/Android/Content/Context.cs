// Stand-in for Android's android.content.Context and ContextWrapper: the package's name, package manager,
// resources and notification service, and starting activities and sending broadcasts (queued on the main thread).
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";

        public string PackageName => AppPackage.PackageName;

        public PackageManager PackageManager => PackageManager.Instance;

        public Resources Resources => Resources.Instance;

        public Context ApplicationContext => Application.Context;

        public object GetSystemService(string name)
        {
            return name == NotificationService ? NotificationManager.Instance : null;
        }

        /// <summary>As on Android the activity starts on the main thread's next turn, not inside this call.</summary>
        public void StartActivity(Intent intent)
        {
            var copy = new Intent(intent);
            ActivityThread.Post(() => ActivityThread.StartActivity(copy));
        }

        /// <summary>As on Android the receiver runs on the main thread's next turn, not inside this call.</summary>
        public void SendBroadcast(Intent intent)
        {
            var copy = new Intent(intent);
            ActivityThread.Post(() => ActivityThread.SendBroadcast(copy));
        }
    }

    public class ContextWrapper : Context
    {
    }

    /// <summary>Stand-in for the arguments of an AlertDialog button click (which button: -1 positive).</summary>
    public class DialogClickEventArgs : System.EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
