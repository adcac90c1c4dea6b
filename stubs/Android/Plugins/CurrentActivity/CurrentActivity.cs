// Replacement for the Plugin.CurrentActivity package: holds the activity the app last reported as current.
using Android.App;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    internal sealed class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }
    }
}
