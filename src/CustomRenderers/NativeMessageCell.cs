using Xamarin.Forms;

namespace NorreNex.CustomRenderers
{
    /// <summary>
    /// Cell that exposes a chat message's time, author, text and delivery status as bindable
    /// properties.
    /// </summary>
    public class NativeMessageCell : Xamarin.Forms.ViewCell
    {
        /// <summary>
        /// The message's date and hour as shown, e.g. "02-01-1970 01:00".
        /// </summary>
        public static readonly BindableProperty TimestampProperty = BindableProperty.Create(
            propertyName: "Timestamp",
            returnType: typeof(string),
            declaringType: typeof(NativeMessageCell),
            defaultValue: "");

        public string Timestamp
        {
            get { return (string)GetValue(TimestampProperty); }
            set { SetValue(TimestampProperty, value); }
        }

        public static readonly BindableProperty AuthorNameProperty = BindableProperty.Create(
            propertyName: "AuthorName",
            returnType: typeof(string),
            declaringType: typeof(NativeMessageCell),
            defaultValue: "");

        public string AuthorName
        {
            get { return (string)GetValue(AuthorNameProperty); }
            set { SetValue(AuthorNameProperty, value); }
        }

        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(NativeMessageCell),
            defaultValue: "");

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The message's delivery status, an int as in Chat.Message; 0 until it is set.
        /// </summary>
        public static readonly BindableProperty StatusProperty = BindableProperty.Create(
            propertyName: "Status",
            returnType: typeof(int),
            declaringType: typeof(NativeMessageCell),
            defaultValue: 0);

        public int Status
        {
            get { return (int)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }
    }
}
