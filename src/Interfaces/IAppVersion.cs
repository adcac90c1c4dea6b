/*
 * Internal contract that returns the app version and build number as strings.
 */
namespace NorreNex.Interfaces
{
    interface IAppVersion
    {
        string GetVersion();

        string GetBuild();
    }
}
