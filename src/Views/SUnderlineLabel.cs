/*
 * Adds nothing to Label itself; it exists only as a distinct type.
 */
using Xamarin.Forms;

namespace NorreNex.Views
{
    public class SUnderlineLabel : Label
    {
        public SUnderlineLabel()
        {
        }
    }
}
