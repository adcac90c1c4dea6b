/*
 * Internal contract that returns an identifier for the device as a string.
 */
namespace NorreNex.Interfaces
{
    interface IDeviceInfo
    {
        string GetIdentifier();
    }
}
