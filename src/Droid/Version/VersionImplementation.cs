/*
 * Supplies the app's version name to shared code through IVersion, using a small reader that
 * swallows lookup failures.
 */
using System;
using Android.Content.PM;
using NorreNex.Droid.Version;
using NorreNex.Version;

[assembly: Xamarin.Forms.Dependency(typeof(VersionImplementation))]
namespace NorreNex.Droid.Version
{
    internal class PackageReader
    {
        public static String GetPackageVersion()
        {
            try
            {
                // MetaData is requested, but only the version name is read from the result.
                var package = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, PackageInfoFlags.MetaData);

                return package.VersionName;
            }
            catch (Exception)
            {
                // Any failure yields an empty string, so callers never see an exception from this
                // lookup.
                return string.Empty;
            }
        }
    }

    public class VersionImplementation : IVersion
    {
        public string Version
        {
            // The package is queried on every read of the property; nothing is cached.
            get { return PackageReader.GetPackageVersion(); }
        }
    }
}
