/*
 * Numbers each client app and platform pairing, from AndroidFlex at 0 to WindowsPhone at 5.
 */
namespace NorreNex.WebSockets
{
    public enum MobileOS : int
    {
        AndroidFlex = 0,
        iOSQuizApp = 1,
        iOSMessenger = 2,
        AndroidQuizApp = 3,
        AndroidMessenger=4,
        WindowsPhone=5
    }
}
