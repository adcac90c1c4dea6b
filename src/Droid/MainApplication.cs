/*
 * Sets up the Android application process. On creation it registers itself for activity lifecycle
 * callbacks and initialises Firebase push notifications with SPushNotificationHandler. On Android
 * 8.0 and later it also names the default notification channel. The lifecycle callbacks keep
 * CrossCurrentActivity pointing at the activity that was last created, started or resumed, so
 * shared code can reach it. Registration made in OnCreate is undone in OnTerminate.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using NorreNex.Droid.FirebasePushNotification;
using NorreNex.FirebasePushNotification;

namespace NorreNex.Droid
{
    //You can specify additional application information in this attribute
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// This constructor signature lets the Android runtime create the managed wrapper for the
        /// native application object; it adds no setup of its own.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
          : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registering in the application's OnCreate happens before any activity is created, so
            // the callbacks below also see the first activity.
            RegisterActivityLifecycleCallbacks(this);

            FirebasePushNotificationManager.Initialize(this, new SPushNotificationHandler(), false, true, true);
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) => {
            };

            // Notification channels exist only from API level 26, so on older versions no channel
            // id or name is set.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }
        }

        /// <summary>
        /// Created, started and resumed each record the activity, so the stored one is the latest
        /// shown; paused, stopped and destroyed leave it unchanged.
        /// </summary>
        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityResumed(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }
        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
