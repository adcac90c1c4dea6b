/*
 * Builds a horizontal row with a name label that fills the width and a switch pinned to the end,
 * bound to a FriendSwitch's Name and IsSelected.
 */
using Xamarin.Forms;

namespace NorreNex.Pages.Elements
{
    public class CustomSwitchCell : ViewCell
    {
        public CustomSwitchCell()
        {
            StackLayout stackLayout = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.Center, Padding = new Thickness(10, 5, 10, 5), Spacing = 0 };

            Label nameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                LineBreakMode = LineBreakMode.NoWrap
            };
            nameLabel.SetBinding(Label.TextProperty, nameof(Models.FriendSwitch.Name));
            stackLayout.Children.Add(nameLabel);

            Switch selectedSwitch = new Switch { HorizontalOptions = LayoutOptions.End };
            // Switch.IsToggled binds two-way by default, so flipping the switch writes IsSelected,
            // which raises the model's OnToggled.
            selectedSwitch.SetBinding(Switch.IsToggledProperty, nameof(Models.FriendSwitch.IsSelected));
            stackLayout.Children.Add(selectedSwitch);

            View = stackLayout;
        }
    }
}
