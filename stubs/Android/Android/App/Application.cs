// Stand-in for Android's android.app.Application: the app's process-wide context, created by
// ActivityThread.StartApplication, with the activity lifecycle callbacks it registers.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Context = Android.Content.Context;

namespace Android.App
{
    public class Application : Android.Content.ContextWrapper
    {
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }

        internal readonly List<IActivityLifecycleCallbacks> LifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>The running application (set by ActivityThread.StartApplication).</summary>
        internal static Application Current { get; set; }

        public static Context Context => Current;

        /// <summary>
        /// Both arguments are ignored here and no Java object backs the instance, unlike
        /// Xamarin.Android, where this constructor wraps the given Java handle.
        /// </summary>
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            LifecycleCallbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            LifecycleCallbacks.Remove(callback);
        }
    }
}
