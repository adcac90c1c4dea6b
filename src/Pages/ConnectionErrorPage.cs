/*
 * Shows a connectivity-error message, a sad image and a retry button. Retry restarts start-up by
 * making a fresh NavigationPage rooted at ConnectivityPage the app's main page.
 */
using Xamarin.Forms;

namespace NorreNex.Pages
{
    public class ConnectionErrorPage : ContentPage
    {
        public ConnectionErrorPage()
        {
            Title = "Connessione assente";

            var reconnect = new Button
            {
                Text = "Riprova"
            };

            reconnect.Clicked += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Replacing MainPage discards the whole current navigation stack, this page
                    // included.
                    Application.Current.MainPage = new NavigationPage(new ConnectivityPage());
                });
            };

            ImageSource imageSource = null;

            // iOS and any other platform load the image from an "Images/" subfolder, while Android
            // uses the bare file name. Adding a platform case changes only this lookup.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    imageSource = ImageSource.FromFile("Images/sad.png");
                    break;
                case Device.Android:
                    imageSource = ImageSource.FromFile("sad.png");
                    break;
                default:
                    imageSource = ImageSource.FromFile("Images/sad.png");
                    break;
            }

            var stackLayout = new StackLayout
            {
                Children =
                {
                    new Label
                    {
                        Text = "Oooops. Ci sono problemi di connettività. Verifica la rete e riprova.",
                        HorizontalTextAlignment = TextAlignment.Center
                    },
                    new Image
                    {
                        Aspect = Aspect.AspectFit,
                        Source = imageSource
                    },
                    reconnect
                },
                Padding = 10,
                VerticalOptions = LayoutOptions.Center
            };

            Content = stackLayout;
        }
    }
}
