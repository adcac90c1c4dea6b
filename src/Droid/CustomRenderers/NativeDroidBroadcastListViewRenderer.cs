/*
 * Renders a NativeBroadcastListView on Android with a native ListView whose adapter reads the
 * element's ItemsSource as an ObservableCollection<Broadcast>. The renderer installs a new adapter
 * when an element is attached and again on every element property change. It turns native item
 * clicks into NotifyItemSelected calls on the element. Each row inflates the BroadcastCell layout,
 * shows the broadcast name, and may load a fixed group image asynchronously, which is applied on
 * the caller's synchronization context.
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

[assembly: Xamarin.Forms.ExportRenderer(typeof(NorreNex.CustomRenderers.NativeBroadcastListView), typeof(NorreNex.Droid.CustomRenderers.NativeDroidBroadcastListViewRenderer))]
namespace NorreNex.Droid.CustomRenderers
{
    public class NativeDroidBroadcastListViewRenderer : ListViewRenderer
    {
        public NativeDroidBroadcastListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);

            // Detaching from the previous element before attaching to the new one keeps
            // OnItemClick subscribed at most once on the same native control.
            if (e.OldElement != null)
                this.Control.ItemClick -= OnItemClick;
            if (e.NewElement != null)
            {
                this.Control.Adapter = new NativeBroadcastListViewAdapter(Context as Activity, e.NewElement as NativeBroadcastListView);
                Control.ItemClick += OnItemClick;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Any property change, not only ItemsSource, replaces the adapter, so the native list
            // re-reads the current collection.
            this.Control.Adapter = new NativeBroadcastListViewAdapter(Context as Activity, Element as NativeBroadcastListView);
        }

        private void OnItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            // The clicked position is lowered by one before indexing, so a click at native
            // position 3 selects broadcasts[2].
            ObservableCollection<Broadcast> broadcasts = ((NativeBroadcastListView)Element).ItemsSource as ObservableCollection<Broadcast>;
            ((NativeBroadcastListView)Element).NotifyItemSelected(broadcasts[e.Position - 1]);
        }
    }

    public class NativeBroadcastListViewAdapter : BaseAdapter<Broadcast>
    {
        private readonly Activity context;
        private ObservableCollection<Broadcast> tableItems = new ObservableCollection<Broadcast>();

        public NativeBroadcastListViewAdapter(Activity context, NativeBroadcastListView view)
        {
            this.context = context;
            // Replaces the initial empty collection with a reference to the element's ItemsSource,
            // so Count and the indexer follow that collection's current contents.
            tableItems = view.ItemsSource as ObservableCollection<Broadcast>;
        }

        public override long GetItemId(int position)
        {
            // The row id is the position itself, so ids are not stable when items move.
            return position;
        }

        public override int Count => tableItems.Count;

        public override Broadcast this[int position] => tableItems[position];

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Broadcast item = tableItems[position];
            // A new row view is inflated on every call, and convertView is not used.
            View view = context.LayoutInflater.Inflate(Resource.Layout.BroadcastCell, null);

            view.FindViewById<TextView>(Resource.Id.Text).Text = item.Name;

            // If the inflated layout already supplies a drawable, its bitmap is disposed and no
            // image is loaded. Otherwise the group image is fetched.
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
                var title = "userGroup.png";
                // The continuation runs on the scheduler of the synchronization context that
                // called GetView, so SetImageBitmap touches the view on that thread. The bitmap is
                // disposed right after it is set.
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
