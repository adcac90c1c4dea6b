using Android.App;
using Xunit;
using Xunit.Sdk;

namespace NorreNex.Tests
{
    /// <summary>
    /// The app in this process for the rules tests: the main thread, the application and Xamarin.Forms
    /// started once as the device does, with the personal folder under a HOME of its own.
    /// </summary>
    public sealed class AppThread : IDisposable
    {
        readonly string home = Directory.CreateTempSubdirectory("norrenex-rules-").FullName;
        readonly string previousHome = Environment.GetEnvironmentVariable("HOME");
        readonly List<Exception> errors = new List<Exception>();

        public AppThread()
        {
            Environment.SetEnvironmentVariable("HOME", home);
            ActivityThread.UnhandledException += e => { lock (errors) errors.Add(e); };
            ActivityThread.Run(null);
            ActivityThread.Invoke(() =>
                Xamarin.Forms.Forms.Init(ActivityThread.StartApplication(typeof(NorreNex.Droid.MainApplication).Assembly), null));
        }

        /// <summary>Runs body on the main thread, waits for what it queued there and fails on what threw there.</summary>
        public void Run(Action body)
        {
            ActivityThread.Invoke(body);
            ActivityThread.WaitIdle();
            lock (errors)
            {
                var thrown = errors.ToArray();
                errors.Clear();
                if (thrown.Length > 0)
                    throw new XunitException("thrown on the main thread: " + thrown[0]);
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", previousHome);
            try { Directory.Delete(home, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Rules")]
    public class RulesCollection : ICollectionFixture<AppThread>
    {
    }
}
