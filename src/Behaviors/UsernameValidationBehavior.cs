using Xamarin.Forms;

namespace NorreNex.Behaviors
{
    /// <summary>
    /// Attached behaviour for the username entry: the text turns red while it is empty or holds
    /// spaces. It only marks the entry; it never stops the login.
    /// </summary>
    public static class UsernameValidationBehavior
    {
        public static readonly BindableProperty AttachBehaviorProperty = BindableProperty.CreateAttached(
            "AttachBehavior",
            typeof(bool),
            typeof(UsernameValidationBehavior),
            false,
            propertyChanged: OnAttachBehaviorChanged);

        public static bool GetAttachBehavior(BindableObject view)
        {
            return (bool)view.GetValue(AttachBehaviorProperty);
        }

        public static void SetAttachBehavior(BindableObject view, bool value)
        {
            view.SetValue(AttachBehaviorProperty, value);
        }

        private static void OnAttachBehaviorChanged(BindableObject view, object oldValue, object newValue)
        {
            var entry = view as Entry;
            if (entry == null)
                return;

            if ((bool)newValue)
                entry.TextChanged += OnEntryTextChanged;
            else
                entry.TextChanged -= OnEntryTextChanged;
        }

        private static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var valid = !string.IsNullOrWhiteSpace(args.NewTextValue) && !args.NewTextValue.Contains(" ");
            ((Entry)sender).TextColor = valid ? Color.Default : Color.Red;
        }
    }
}
