/*
 * Reads the installed app package's own build number and version name through Android's package
 * manager, for shared code that resolves IAppVersion through the Xamarin.Forms dependency service.
 * Each call queries the package info afresh, with no caching.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using NorreNex.Droid.Interfaces;
using NorreNex.Interfaces;
using Xamarin.Forms;
using Application = Android.App.Application;

[assembly: Dependency(typeof(SAppVersionImplementation))]
namespace NorreNex.Droid.Interfaces
{
    public class SAppVersionImplementation : IAppVersion
    {
        public string GetBuild()
        {
            Context context = Application.Context;

            // Flags 0 requests only the basic package info. The integer VersionCode is turned into
            // text so both methods return strings.
            return context.PackageManager.
                                  GetPackageInfo(context.PackageName,
                                                 0).VersionCode.ToString();
        }

        public string GetVersion()
        {
            Context context = Application.Context;

            return context.PackageManager.
                                  GetPackageInfo(context.PackageName,
                                                 0).VersionName;
        }
    }
}
