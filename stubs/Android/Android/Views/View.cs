// Stand-in for Android's android.view.View and ViewGroup: a tree of views with ids (from the layout XML) and
// FindViewById; MeasureSpecMode holds the top two bits of a measure spec.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        AtMost = int.MinValue,
        Exactly = 1073741824,
    }

    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        /// <summary>The child views of a group, in layout order (empty for a plain view).</summary>
        public List<View> Children { get; } = new List<View>();

        /// <summary>This view or the first descendant (depth first) with the id, null when none.</summary>
        public T FindViewById<T>(int id) where T : View
        {
            if (Id == id && id != 0 && this is T self)
                return self;
            foreach (var child in Children)
            {
                var found = child.FindViewById<T>(id);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child)
        {
            Children.Add(child);
        }
    }
}
