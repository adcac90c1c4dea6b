/*
 * Gives shared code a device identifier through IDeviceInfo. The method returns a fixed literal
 * and reads nothing from the device.
 */
using NorreNex.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(NorreNex.Droid.Interfaces.SDeviceInfoImplementation))]
namespace NorreNex.Droid.Interfaces
{
    class SDeviceInfoImplementation : IDeviceInfo
    {
        public string GetIdentifier()
        {
            return "android_id";
        }
    }
}
