/*
 * Renders a NativeFriendListView on Android with a native ListView whose adapter reads the
 * element's ObservableCollection<Friend>. The adapter is rebuilt on attachment and on each element
 * property change. Native clicks are forwarded to the element's NotifyItemSelected with the
 * position lowered by one. Each row shows the name and last message, in bold when the stored
 * setting for that friend's user id differs from the current last message, plus an icon for
 * online/offline and phone/no-phone. Checking unread state also stores the last message the first
 * time a friend has no stored value.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using NorreNex.CustomRenderers;
using NorreNex.WebSockets;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;
using ListView = Xamarin.Forms.ListView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(NorreNex.CustomRenderers.NativeFriendListView), typeof(NorreNex.Droid.CustomRenderers.NativeDroidFriendListViewRenderer))]
namespace NorreNex.Droid.CustomRenderers
{
    public class NativeDroidFriendListViewRenderer : ListViewRenderer
    {
        public NativeDroidFriendListViewRenderer(Context context) : base(context)
        {
        }


        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null)
                this.Control.ItemClick -= OnItemClick;
            if (e.NewElement != null)
            {
                this.Control.Adapter = new NativeDroidFriendListViewAdapter(Context as Activity, e.NewElement as NativeFriendListView);
                Control.ItemClick += OnItemClick;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            this.Control.Adapter = new NativeDroidFriendListViewAdapter(Context as Activity, Element as NativeFriendListView);
        }

        private void OnItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            // A click at native position 2 selects friends[1].
            ObservableCollection<Friend> friends = ((NativeFriendListView)Element).ItemsSource as ObservableCollection<Friend>;
            ((NativeFriendListView)Element).NotifyItemSelected(friends[e.Position - 1]);
        }
    }

    public class NativeDroidFriendListViewAdapter : BaseAdapter<Friend>
    {
        private readonly Activity context;
        private ObservableCollection<Friend> tableItems = new ObservableCollection<Friend>();

        public NativeDroidFriendListViewAdapter(Activity context, NativeFriendListView view)
        {
            this.context = context;
            tableItems = view.ItemsSource as ObservableCollection<Friend>;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count => tableItems.Count;

        public override Friend this[int position] => tableItems[position];

        /// <summary>
        /// Compares the last message with a setting keyed by UserId. An empty stored value means
        /// nothing is recorded yet, so the current message is stored and the row counts as read. A
        /// non-empty stored value that differs means a new message. For example, with "hi" stored
        /// and "bye" as the last message it returns true; with nothing stored it stores "bye" and
        /// returns false. This method writes the setting only when it is empty.
        /// </summary>
        private bool IsNewMessage(Friend friend)
        {
            if (Settings.GetSetting(friend.UserId) != string.Empty)
            {
                if (Settings.GetSetting(friend.UserId) == friend.LastMessage)
                    return false;

                return true;
            }
            else
            {
                Settings.AddOrUpdateSetting(friend.UserId, friend.LastMessage);
                return false;
            }

        }



        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            Friend item = tableItems[position];
            // A new row is inflated on every call, and convertView is not used.
            Android.Views.View view = context.LayoutInflater.Inflate(Resource.Layout.Friends, null);

            view.FindViewById<TextView>(Resource.Id.Text).Text = item.Name;
            view.FindViewById<TextView>(Resource.Id.Text1).Text = item.LastMessage;

            // Both text views are set explicitly to bold or normal, so a row never keeps a
            // typeface from a previous state.
            if (IsNewMessage(item))
            {
                view.FindViewById<TextView>(Resource.Id.Text).SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
                view.FindViewById<TextView>(Resource.Id.Text1).SetTypeface(null, Android.Graphics.TypefaceStyle.Bold);
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.Text).SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
                view.FindViewById<TextView>(Resource.Id.Text1).SetTypeface(null, Android.Graphics.TypefaceStyle.Normal);
            }



            // Online with a phone gives userOnPhone.png, online without one gives userOn.png, and
            // offline gives userOffPhone.png or userOff.png.
            var title = item.Online ? "userOn" : "userOff";
            if (string.IsNullOrEmpty(item.Phone))
                title += ".png";
            else title += "Phone.png";

            // If the layout supplies a drawable, its bitmap is disposed and the status icon is not
            // loaded; otherwise the icon named by title is fetched.
            if (view.FindViewById<ImageView>(Resource.Id.Image).Drawable != null)
            {
                using (var drawable = view.FindViewById<ImageView>(Resource.Id.Image).Drawable as BitmapDrawable)
                {
                    if (drawable != null && drawable.Bitmap != null)
                        drawable.Bitmap.Dispose();
                }
            }
            else
            {
                // Runs on the caller's synchronization context so the ImageView is updated on that
                // thread; the bitmap is disposed after it is set.
                ResourceManager.GetBitmapAsync(context.Resources, title).ContinueWith(t => {
                    var bitmap = t.Result;
                    if (bitmap != null)
                    {
                        view.FindViewById<ImageView>(Resource.Id.Image).SetImageBitmap(bitmap);
                        bitmap.Dispose();
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());

            }
            return view;
        }

    }
}
