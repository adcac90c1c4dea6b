/*
 * Renders a NativeChatListView on Android with a native ListView backed by a nested adapter over
 * the element's ObservableCollection<Message>. The renderer creates a native list if the base
 * renderer did not. It installs a fresh adapter on attachment and on every element property
 * change, and maps item clicks to the element's SelectedItem. Each row picks a layout by whether
 * the message is the user's own and fills in author, text and time. Own messages also show a
 * check-mark status whose color depends on the status code.
 */
using Android.Content;
using Android.Widget;
using NorreNex.Chat;
using NorreNex.CustomRenderers;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;

[assembly: Xamarin.Forms.ExportRenderer(typeof(NorreNex.CustomRenderers.NativeChatListView), typeof(NorreNex.Droid.CustomRenderers.NativeDroidChatListRenderer))]
namespace NorreNex.Droid.CustomRenderers
{
    public class NativeDroidChatListRenderer : ListViewRenderer
    {
        /// <summary>
        /// Holds a reference to the element's message collection; row ids equal positions.
        /// </summary>
        public class NativeDroidChatListViewAdapter : BaseAdapter<Message>
        {
            private readonly Android.App.Activity context;
            private ObservableCollection<Message> tableItems = new ObservableCollection<Message>();

            public NativeDroidChatListViewAdapter(Android.App.Activity context, NativeChatListView view)
            {
                this.context = context;
                tableItems = view.ItemsSource as ObservableCollection<Message>;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            public override int Count => tableItems.Count;

            public override Message this[int position] => tableItems[position];

            public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
            {
                Message item = tableItems[position];
                // Own messages use the ChatCellMyMessage layout and others use
                // ChatCellFriendMessage; a new view is inflated on every call.
                Android.Views.View view = context.LayoutInflater.Inflate(item.IsMine ? Resource.Layout.ChatCellMyMessage : Resource.Layout.ChatCellFriendMessage, null);

                // The author name gets a trailing colon, so an author X is displayed as "X:".
                view.FindViewById<TextView>(Resource.Id.NameText).Text = item.AuthorName + ":";
                view.FindViewById<TextView>(Resource.Id.TextMessages).Text = item.Text;
                view.FindViewById<TextView>(Resource.Id.DateHour).Text = item.DateHour;

                // Status text, status color and italics apply only to own messages; friend rows
                // keep whatever the layout sets.
                if (item.IsMine)
                {
                    // An own message with Self set shows its text in italics.
                    if (item.Self)
                        view.FindViewById<TextView>(Resource.Id.TextMessages).SetTypeface(null, TypefaceStyle.Italic);
                    view.FindViewById<TextView>(Resource.Id.LiveStatus).Text = GetLiveStatus(item);
                    // Status 3 is cyan (0, 255, 238) and every other status is gray (168, 168,
                    // 168). Statuses 2 and 3 share the same glyph, so color is the only difference
                    // between them.
                    if (item.Status == 3)
                        view.FindViewById<TextView>(Resource.Id.LiveStatus).SetTextColor(new Android.Graphics.Color(0, 255, 238));
                    else
                        view.FindViewById<TextView>(Resource.Id.LiveStatus).SetTextColor(new Android.Graphics.Color(168, 168, 168));

                }

                return view;
            }

            private string GetLiveStatus(Message m)
            {
                // Statuses 0 and 1 give one check, 2 and 3 give two, and 4 or any other value
                // gives an empty string.
                switch (m.Status)
                {
                    case 0:
                    case 1:
                        return "✔";
                    case 2:
                        return "✔✔";
                    case 3:
                        return "✔✔";
                    case 4:
                        return "";
                    default:
                        return "";
                }
            }
        }

        public NativeDroidChatListRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ListView> e)
        {
            base.OnElementChanged(e);

            // When the base renderer produced no native control, a new Android ListView is set, so
            // the Control uses below have a target.
            if (this.Control == null)
            {
                var listview = new ListView(this.Context);

                this.SetNativeControl(listview);
            }

            if (e.OldElement != null)
                this.Control.ItemClick -= OnItemClick;
            if (e.NewElement != null)
            {
                this.Control.Adapter = new NativeDroidChatListViewAdapter(Context as Android.App.Activity, e.NewElement as NativeChatListView);
                Control.ItemClick += OnItemClick;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            this.Control.Adapter = new NativeDroidChatListViewAdapter(Context as Android.App.Activity, Element as NativeChatListView);
        }

        private void OnItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            ObservableCollection<Message> messages = ((NativeChatListView)Element).ItemsSource as ObservableCollection<Message>;
            // Sets SelectedItem directly instead of calling a notify method. The position is
            // lowered by one, so native position 1 selects messages[0].
            Element.SelectedItem = messages[e.Position - 1];
        }
    }
}
