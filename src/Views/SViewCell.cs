/*
 * Builds the same 60-unit-high horizontal row as SSwitchViewCell but with no trailing control: a
 * 48-wide column centring an icon, then an expanding column with a blue title above a plain detail
 * label.
 */
using NorreNex.utils;
using Xamarin.Forms;

namespace NorreNex.Views
{  
    public class SViewCell : ViewCell
    {
        public SViewCell(FileImageSource imageSource, string label, string detail)
        {
            // AspectFit with only a height request keeps the image's proportions, scaling it to at
            // most 48 high inside the 48-wide column.
            Image cellImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 48,
                Source = imageSource,
            };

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

            // FillAndExpand lets this column take all the width left after the icon column and the
            // 10-unit spacing.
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
                    new Label()
                    {
                        Text = detail,
                    },
                }});

            View = cellWrapper;
        }
    }
}
