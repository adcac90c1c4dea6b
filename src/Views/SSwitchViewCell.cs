/*
 * Builds a 60-unit-high list row laid out horizontally. It has a 48-wide column centring an icon,
 * an expanding column with a blue title above a detail line, and, last, the Switch passed in by
 * the caller. The cell only places that switch, so its state and Toggled handlers stay with
 * whoever created it.
 */
using NorreNex.utils;
using Xamarin.Forms;

namespace NorreNex.Views
{
    public class SSwitchViewCell : ViewCell
    {
        /// <summary>
        /// Kept as a field, unlike the title label, though this class sets its text only once, in
        /// the constructor.
        /// </summary>
        private Label _detailLabel;

        public SSwitchViewCell(FileImageSource imageSource, string label, string detail, Switch switchView)
        {
            Image cellImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 48,
                Source = imageSource,
            };

            _detailLabel = new Label();
            _detailLabel.Text = detail;

            StackLayout cellWrapper = new StackLayout
            {
                HeightRequest = 60,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(4, 0, 4, 0),
                Spacing = 10,
            };

            cellWrapper.Children.Add(new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 48,
                Children = {
                    cellImage,
                }
            });

            // FillAndExpand makes this text column take the width left after the icon column and
            // the switch, which pushes the switch to the right edge.
            cellWrapper.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 5,
                Children =
                {
                    new Label()
                    {
                        Text = label,
                        TextColor = Color.FromHex(Colors.Blu),
                    },
                    _detailLabel,
                }});

            cellWrapper.Children.Add(switchView);

            View = cellWrapper;
        }
    }
}
