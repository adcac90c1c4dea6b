using Xamarin.Forms;

namespace NorreNex.Pages
{
    /// <summary>
    /// Shows a web page, such as the privacy notice, under the given title.
    /// </summary>
    public class WebViewPage : ContentPage
    {
        public WebViewPage(string title, string url)
        {
            Title = title;

            Content = new WebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = url
            };
        }
    }
}
