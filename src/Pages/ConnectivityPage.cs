/*
 * Start-up screen that shows the logo and a running activity indicator while the view model's
 * start command runs. The optional user id from the constructor is handed to that command every
 * time the page appears.
 */
using NorreNex.Pages.ViewModels;
using NorreNex.utils;
using Xamarin.Forms;

namespace NorreNex.Pages
{
    public class ConnectivityPage : ContentPage
    {
        private ConnectivityViewModel ViewModel
        {
            get { return BindingContext as ConnectivityViewModel; }
        }

        private string _userIdFromNotification;
        
        /// <summary>
        /// The empty default stands for start-up without an id taken from a notification.
        /// </summary>
        public ConnectivityPage(string userId = "")
        {
            BindingContext = new ConnectivityViewModel();
            
            NavigationPage.SetHasNavigationBar(this, true);
            Title = "NorreNex";
            _userIdFromNotification = userId;

            var logoImage = new Image
            {
                Source = ImageSource.FromFile("norrenex.png"),
                Aspect = Aspect.AspectFit,
            };
            
            var activityIndicator = new ActivityIndicator()
            {
                Color = Color.FromHex(Colors.Blu),
                IsRunning = true,
                WidthRequest = 40
            };
            
            var stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(30, 100),
                Spacing = 20
            };
            
            stackLayout.Children.Add(logoImage);
            stackLayout.Children.Add(activityIndicator);

            Content = stackLayout;
        }
        
        protected override void OnAppearing()
        {
            // Runs on every appearance, not only the first, and before base.OnAppearing. If this
            // page shows again, start-up is repeated with the same stored id.
            ViewModel.StartAppCommand.Execute(_userIdFromNotification);
            
            base.OnAppearing();
        }

        /// <summary>
        /// Only calls the base method, since this page makes no subscriptions to undo.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
