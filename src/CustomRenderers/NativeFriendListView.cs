/*
 * Follows the same pattern as the broadcast list: a ListView whose own ItemSelected event, raised
 * by NotifyItemSelected, hides the base event.
 */
using System;
using Xamarin.Forms;

namespace NorreNex.CustomRenderers
{
    public class NativeFriendListView : Xamarin.Forms.ListView
    {
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public void NotifyItemSelected(object item)
        {
            this.ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item));
        }
    }
}
