// Stand-in for Xamarin.Forms' Android platform entry point (Xamarin.Forms.Forms.Init) and its export attributes:
// Init wires Xamarin.Forms to the main thread of ActivityThread and to the device, and registers the renderers.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// Unlike Xamarin.Forms on Android, which reads the real display, theme and network, these
    /// platform services give fixed answers: the idiom is always Phone, the screen is 1080×1920 at
    /// scale 3, the theme is Light, every native size is 100×40, and network images and isolated
    /// storage both throw NotSupportedException.
    /// </summary>
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            // Application's constructor reads the system resources, so they must be there before `new App()`.
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute) });
            // Page.DisplayAlert sends its request here; the device shows it and answers through SetResult.
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Forms), Page.AlertSignalName,
                (page, arguments) => ActivityThread.Post(() => Platform.Android.Platform.Alerts.Add(arguments)));
            IsInitialized = true;
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !ActivityThread.IsMainThread;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => ActivityThread.Post(action);

            public Ticker CreateTicker() => new AndroidTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("No network images on this device.");

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            // Android would start the activity that views the URI (dialer, browser): the device shows it.
            public void OpenUriAction(Uri uri) => ActivityThread.Post(() => Platform.Android.Platform.OpenedUri = uri.ToString());

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => ActivityThread.Post(() =>
                {
                    if (callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        timer.Dispose();
                }), null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => ActivityThread.Post(() => ActivityThread.CurrentActivity?.Finish());

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        }

        // No animations on a text screen: with the system ticker off, Forms animations end at once.
        sealed class AndroidTicker : Ticker
        {
            /// <summary>
            /// Android's ticker drives Forms animations from the system's frame timing, while this
            /// one reports the system ticker as off and its timer methods do nothing.
            /// </summary>
            public override bool SystemEnabled => false;

            protected override void EnableTimer() { }

            protected override void DisableTimer() { }
        }

        sealed class AndroidDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// The Android provider fills this dictionary with the platform's built-in styles, but
            /// here it stays empty.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
