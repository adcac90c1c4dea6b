// Stand-in for Android's android.app.Activity: a screen of the app, created and driven through its lifecycle by
// ActivityThread; Finish removes it from the task.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    internal enum ActivityState { Created, Started, Resumed, Paused, Stopped, Destroyed }

    public class Activity : ContextWrapper
    {
        bool createdDispatched;

        internal ActivityState State { get; private set; }

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            // As on Android, the application's lifecycle callbacks hear of the creation from here.
            createdDispatched = true;
            ActivityThread.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>Marks the activity finishing; ActivityThread removes it from the task on its next turn.</summary>
        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            ActivityThread.Post(() => ActivityThread.Finished(this));
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            if (!createdDispatched)
                ActivityThread.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
            State = ActivityState.Created;
        }

        internal void CallOnNewIntent(Intent intent) => OnNewIntent(intent);
        internal void CallOnRestart() => OnRestart();
        internal void CallOnStart() { OnStart(); State = ActivityState.Started; }
        internal void CallOnResume() { OnResume(); State = ActivityState.Resumed; }
        internal void CallOnPause() { OnPause(); State = ActivityState.Paused; }
        internal void CallOnStop() { OnStop(); State = ActivityState.Stopped; }
        internal void CallOnDestroy() { OnDestroy(); State = ActivityState.Destroyed; }
    }
}
