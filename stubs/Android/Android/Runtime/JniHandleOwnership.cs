// Stand-in for Xamarin.Android's Android.Runtime.JniHandleOwnership, the second argument of the constructor through
// which the runtime wraps a Java object (here ActivityThread creates the [Application] class with it).
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }
}
