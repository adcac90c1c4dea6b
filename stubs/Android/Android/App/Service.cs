// Stand-in for Android's android.app.Service: base of the app's services (here the Firebase messaging service).
using Android.Content;

namespace Android.App
{
    public class Service : ContextWrapper
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }
}
