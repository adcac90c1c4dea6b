/*
 * A ListView subtype with no members of its own, so it behaves like a plain ListView.
 */
using Xamarin.Forms;

namespace NorreNex.CustomRenderers
{
    public class NativeChatListView : Xamarin.Forms.ListView
    {
    }
}
