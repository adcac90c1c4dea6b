/*
 * Renders a NativeFriendCell by inflating the Friends layout for the cell's Friend binding
 * context, showing the name and last message, and loading a status icon asynchronously. The icon
 * name is built from online state and whether a phone is set. For example, an online friend with a
 * phone gives userOnPhone.png, and an offline friend without one gives userOff.png. The bitmap is
 * applied on the caller's synchronization context and then disposed.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using NorreNex.WebSockets;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(NorreNex.CustomRenderers.NativeFriendCell), typeof(NorreNex.Droid.CustomRenderers.NativeDroidFriendCellRenderer))]
namespace NorreNex.Droid.CustomRenderers
{
    public class NativeDroidFriendCellRenderer : ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, Android.Views.ViewGroup parent, Context context)
        {
            Friend friend = item.BindingContext as Friend;
            Android.Views.View view = (context as Activity).LayoutInflater.Inflate(Resource.Layout.Friends, null);

            view.FindViewById<TextView>(Resource.Id.Text).Text = friend.Name;
            view.FindViewById<TextView>(Resource.Id.Text1).Text = friend.LastMessage;


            var title = friend.Online ? "userOn" : "userOff";
            // An empty phone string counts the same as no phone.
            if (string.IsNullOrEmpty(friend.Phone))
                title += ".png";
            else title += "Phone.png";

            ResourceManager.GetBitmapAsync(context.Resources, title).ContinueWith(t => {
                var bitmap = t.Result;
                if (bitmap != null)
                {
                    view.FindViewById<ImageView>(Resource.Id.Image).SetImageBitmap(bitmap);
                    bitmap.Dispose();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

            return view;
        }
    }
}
