/*
 * Declares a list cell with a bindable Name string that defaults to empty, so a renderer or
 * binding can read and set it through GetValue and SetValue.
 */
using Xamarin.Forms;

namespace NorreNex.CustomRenderers
{
    public class NativeBroadcastCell : Xamarin.Forms.ViewCell
    {
        public static readonly BindableProperty NameProperty = BindableProperty.Create(
            propertyName: "Name",
            returnType: typeof(string),
            declaringType: typeof(NativeBroadcastCell),
            defaultValue: "");

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }
    }
}
