// Stand-in for Android's android.widget.ListView, AdapterView and BaseAdapter: a list whose rows come from its
// adapter's GetView; PerformItemClick raises ItemClick as a tap on a row does.
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public interface IListAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : IListAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter { get; set; }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>A tap on the row at position (positions count the list's header rows, as on Android).</summary>
        public void PerformItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, null, position, position));
        }
    }
}
