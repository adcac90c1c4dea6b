/*
 * Declares a list cell for a friend that carries three bindable values: Name and LastMessage
 * strings and an Online flag. Each is backed by a static BindableProperty and read or written
 * through GetValue and SetValue. The defaults, empty strings and false, apply until a binding or
 * setter supplies a value.
 */
using Xamarin.Forms;

namespace NorreNex.CustomRenderers
{
    public class NativeFriendCell : Xamarin.Forms.ViewCell
    {
        public static readonly BindableProperty NameProperty = BindableProperty.Create(
            propertyName: "Name",
            returnType: typeof(string),
            declaringType: typeof(NativeFriendCell),
            defaultValue: "");

        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly BindableProperty LastMessageProperty = BindableProperty.Create(
            propertyName: "LastMessage",
            returnType: typeof(string),
            declaringType: typeof(NativeFriendCell),
            defaultValue: "");

        public string LastMessage
        {
            get { return (string)GetValue(LastMessageProperty); }
            set { SetValue(LastMessageProperty, value); }
        }

        /// <summary>
        /// The default has to be a bool, not null, because the Online getter unboxes it with a
        /// (bool) cast.
        /// </summary>
        public static readonly BindableProperty OnlineProperty = BindableProperty.Create(
            propertyName: "Online",
            returnType: typeof(bool),
            declaringType: typeof(NativeFriendCell),
            defaultValue: false);

        public bool Online
        {
            get { return (bool)GetValue(OnlineProperty); }
            set { SetValue(OnlineProperty, value); }
        }
    }
}
