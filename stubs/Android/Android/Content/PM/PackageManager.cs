// Stand-in for Android's android.content.pm.PackageManager and PackageInfo: the app's package, versionCode and
// versionName read from its manifest, and the launch intent of its MainLauncher activity.
using System;
using Android.App;

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
    }

    public class PackageInfo
    {
        public string PackageName { get; internal set; }
        public int VersionCode { get; internal set; }
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        internal static readonly PackageManager Instance = new PackageManager();

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        /// <summary>Reads the manifest; a package other than the app's is not installed here.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == null || packageName != AppPackage.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo
            {
                PackageName = packageName,
                VersionCode = AppPackage.VersionCode,
                VersionName = AppPackage.VersionName,
            };
        }

        /// <summary>An intent for the package's MainLauncher activity, null when it has none.</summary>
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            if (packageName == null || packageName != AppPackage.PackageName)
                return null;
            var type = AppPackage.LauncherActivityType;
            if (type == null)
                return null;
            return new Intent("android.intent.action.MAIN") { ComponentType = type }.AddFlags(ActivityFlags.NewTask);
        }
    }
}
