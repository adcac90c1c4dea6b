// Stand-in for Android's process main thread (android.app.ActivityThread with its Looper): one dedicated thread
// running a message queue, with a SynchronizationContext that posts to it; it starts the application from the
// manifest, starts activities with their lifecycle, handles back and delivers broadcasts.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public static class ActivityThread
    {
        static BlockingCollection<Action> queue;
        static Thread thread;
        static readonly object idleLock = new object();
        static int pending;
        static readonly List<Activity> stack = new List<Activity>();

        /// <summary>The context installed on the main thread: Post queues there, Send runs there and waits.</summary>
        public static SynchronizationContext MainContext { get; private set; }

        public static bool IsMainThread => thread != null && Thread.CurrentThread == thread;

        /// <summary>The resumed activity (top of the task), null when none is shown.</summary>
        public static Activity CurrentActivity { get; private set; }

        /// <summary>Raised on the main thread whenever CurrentActivity changes (null when the task is empty).</summary>
        public static event Action<Activity> ActivityChanged;

        /// <summary>Raised for an exception thrown by work on the main thread; without a handler it is written to stderr.</summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>Starts the main thread (once) and queues start on it; returns at once.</summary>
        public static void Run(Action start)
        {
            if (thread == null)
            {
                queue = new BlockingCollection<Action>();
                MainContext = new MainThreadSynchronizationContext();
                thread = new Thread(Loop) { Name = "main", IsBackground = true };
                thread.Start();
            }
            if (start != null)
                Post(start);
        }

        public static void Post(Action action)
        {
            if (queue == null)
                throw new InvalidOperationException("The main thread is not running (ActivityThread.Run).");
            lock (idleLock)
                pending++;
            queue.Add(action);
        }

        /// <summary>Runs action on the main thread and waits for it (runs it directly when already there).</summary>
        public static void Invoke(Action action)
        {
            Invoke<object>(() => { action(); return null; });
        }

        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();
            T result = default(T);
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        /// <summary>Blocks until the main thread's queue is empty and nothing runs on it.</summary>
        public static void WaitIdle()
        {
            if (IsMainThread)
                return;
            lock (idleLock)
                while (pending > 0)
                    Monitor.Wait(idleLock);
        }

        public static void Stop()
        {
            var t = thread;
            if (t == null)
                return;
            queue.CompleteAdding();
            if (Thread.CurrentThread != t)
                t.Join(5000);
        }

        /// <summary>Runs action now when on the main thread (or when none runs), otherwise queues it there.</summary>
        internal static void RunOnMain(Action action)
        {
            if (thread == null || IsMainThread)
                action();
            else
                Post(action);
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(MainContext);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    var handler = UnhandledException;
                    if (handler != null)
                        handler(e);
                    else
                        Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
                }
                finally
                {
                    lock (idleLock)
                    {
                        pending--;
                        Monitor.PulseAll(idleLock);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the manifest beside the app assembly, makes sure the app's personal folder exists (as an installed
        /// app's files folder does), creates the [Application] class through its
        /// (IntPtr, JniHandleOwnership) constructor, makes it Application.Context and calls OnCreate.
        /// </summary>
        public static Application StartApplication(Assembly app)
        {
            if (!IsMainThread)
                return Invoke(() => StartApplication(app));
            AppPackage.Load(app);
            Directory.CreateDirectory(AppPackage.PersonalFolder);
            var type = AppPackage.ApplicationType
                ?? throw new InvalidOperationException("No [Application] class in " + app.GetName().Name);
            var application = (Application)Activator.CreateInstance(type,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
            Application.Current = application;
            application.OnCreate();
            return application;
        }

        /// <summary>
        /// Starts the activity the intent names (the manifest's MainLauncher activity when it names none),
        /// honouring the launch mode and the ClearTop/SingleTop/ClearTask flags as Android does.
        /// </summary>
        public static Activity StartActivity(Intent intent)
        {
            if (!IsMainThread)
                return Invoke(() => StartActivity(intent));
            var type = intent.ComponentType ?? AppPackage.LauncherActivityType
                ?? throw new InvalidOperationException("No activity for " + intent);
            var mode = type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode ?? LaunchMode.Multiple;
            var flags = intent.Flags;

            if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
                while (stack.Count > 0)
                    Remove(Top, false);

            var existing = stack.FindLast(a => a.GetType() == type);
            bool reuse = mode != LaunchMode.Multiple || (flags & ActivityFlags.SingleTop) != 0;
            if (existing != null && ((flags & ActivityFlags.ClearTop) != 0 || mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance))
            {
                while (Top != existing)
                    Remove(Top, false);
                if (reuse)
                    return NewIntent(existing, intent);
                Remove(existing, false);
            }
            else if (existing != null && existing == Top && reuse)
                return NewIntent(existing, intent);

            var previous = Top;
            if (previous != null)
                Pause(previous);
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            stack.Add(activity);
            activity.PerformCreate(null);
            Show(activity);
            if (previous != null)
                Stop(previous);
            return activity;
        }

        /// <summary>Android's back button: OnBackPressed of the shown activity; a finished activity is removed and the one below resumes.</summary>
        public static void Back()
        {
            if (!IsMainThread)
            {
                Invoke(Back);
                return;
            }
            var activity = CurrentActivity;
            if (activity == null)
                return;
            activity.OnBackPressed();
            if (activity.IsFinishing)
                Finished(activity);
        }

        /// <summary>Creates the BroadcastReceiver the intent names and calls its OnReceive with the application context.</summary>
        public static void SendBroadcast(Intent intent)
        {
            if (!IsMainThread)
            {
                Invoke(() => SendBroadcast(intent));
                return;
            }
            if (intent.ComponentType == null)
                return;
            var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.ComponentType, true);
            receiver.OnReceive(Application.Context, intent);
        }

        /// <summary>Removes an activity whose Finish was called; the one below it is shown again.</summary>
        internal static void Finished(Activity activity)
        {
            if (stack.Contains(activity))
                Remove(activity, true);
        }

        static Activity Top => stack.Count > 0 ? stack[stack.Count - 1] : null;

        static Activity NewIntent(Activity activity, Intent intent)
        {
            Pause(activity);
            if (activity.State == ActivityState.Stopped)
                Start(activity);
            activity.CallOnNewIntent(intent);
            Show(activity);
            return activity;
        }

        static void Remove(Activity activity, bool showBelow)
        {
            bool top = activity == Top;
            Pause(activity);
            stack.Remove(activity);
            if (top && showBelow && Top != null)
                Show(Top);
            if (stack.Count == 0 || CurrentActivity == activity)
                SetCurrent(null);
            Stop(activity);
            activity.CallOnDestroy();
            Dispatch(c => c.OnActivityDestroyed(activity));
        }

        static void Start(Activity activity)
        {
            if (activity.State == ActivityState.Stopped)
                activity.CallOnRestart();
            activity.CallOnStart();
            Dispatch(c => c.OnActivityStarted(activity));
        }

        /// <summary>Brings an activity to the resumed state and makes it the current one.</summary>
        static void Show(Activity activity)
        {
            if (activity.State == ActivityState.Created || activity.State == ActivityState.Stopped)
                Start(activity);
            if (activity.State != ActivityState.Resumed)
            {
                activity.CallOnResume();
                Dispatch(c => c.OnActivityResumed(activity));
            }
            SetCurrent(activity);
        }

        static void Pause(Activity activity)
        {
            if (activity.State != ActivityState.Resumed)
                return;
            activity.CallOnPause();
            Dispatch(c => c.OnActivityPaused(activity));
        }

        static void Stop(Activity activity)
        {
            if (activity.State != ActivityState.Started && activity.State != ActivityState.Paused)
                return;
            activity.CallOnStop();
            Dispatch(c => c.OnActivityStopped(activity));
        }

        static void SetCurrent(Activity activity)
        {
            if (CurrentActivity == activity)
                return;
            CurrentActivity = activity;
            ActivityChanged?.Invoke(activity);
        }

        internal static void Dispatch(Action<Application.IActivityLifecycleCallbacks> call)
        {
            var app = Application.Current;
            if (app == null)
                return;
            foreach (var callbacks in app.LifecycleCallbacks.ToArray())
                call(callbacks);
        }

        sealed class MainThreadSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => ActivityThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => ActivityThread.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
