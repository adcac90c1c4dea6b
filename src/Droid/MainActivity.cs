using Android.App;
using Android.Content.PM;
using Android.OS;
using NorreNex.Droid.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace NorreNex.Droid
{
    [Activity(Label = "NorreNex", Icon = "@drawable/Icon", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);

            // Started from a push notification, the intent carries the sender's userId and the app
            // opens on that chat; from the launcher it carries none.
            LoadApplication(new App(Intent?.GetStringExtra("userId") ?? ""));

            // After LoadApplication, so the handlers App subscribes on start hear about the tap.
            FirebasePushNotificationManager.ProcessIntent(this, Intent);
        }
    }
}
