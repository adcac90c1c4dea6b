/*
 * Decides the app's first page at start-up. With no stored username or password it shows the login
 * page; otherwise it opens the WebSocket connection and picks the page from the outcome.
 * StartAppCommand runs Init on a worker thread, and Init listens for three WebSocketWrapper
 * messages before starting the socket. Whichever message arrives first removes all three listeners
 * and swaps the main page through InitFirstPage.
 */
using System;
using System.Threading.Tasks;
using PerpetualEngine.Storage;
using NorreNex.WebSockets;
using Xamarin.Forms;

namespace NorreNex.Pages.ViewModels {
    public class ConnectivityViewModel : BaseViewModel
    {
        private Command _startAppCommand;

        public Command StartAppCommand
        {
            get
            {
                // The command parameter is passed through as the user id from a notification, and
                // it reaches MenuPage once the connection is granted.
                return _startAppCommand ?? (_startAppCommand = new Command<string>(async (param) => await ExecuteStartAppCommand(param)));
            }
        }

        private async Task ExecuteStartAppCommand(string userIdFromNotification)
        {
            await Task.Run(() => { Init(userIdFromNotification); });
        }
		
		public void Init(string userIdFromNotification)
        {
            var username = string.Empty;
            var password = string.Empty;

			var storage = SimpleStorage.EditGroup("NorreNexStorage");
            username = storage.Get("usrn");
            password = storage.Get("pwd");
            var appId = storage.Get("appId");

            // A missing or empty value in either field is enough to skip connecting.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                InitFirstPage(new LoginPage());
                return;
            }

            // Subscribe to messages
            MessagingCenter.Subscribe<WebSocketWrapper>(this, "connectionGranted", (sender) =>
            {
                // remove listeners
                MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "connectionGranted");
                // Each handler removes all three listeners, so only the first outcome changes the
                // page, and a later call to Init starts with fresh subscriptions.
                MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "connectionNotGranted");
                MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "ConnectionFailed");
                InitFirstPage(new MenuPage(userIdFromNotification));
            });

            MessagingCenter.Subscribe<WebSocketWrapper>(this, "connectionNotGranted", (sender) =>
            {
                // remove listeners
                MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "connectionGranted");
                MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "connectionNotGranted");
                MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "ConnectionFailed");
                InitFirstPage(new LoginPage());
            });

            MessagingCenter.Subscribe<WebSocketWrapper>(this, "ConnectionFailed", (sender) =>
            {
                // remove listeners
                MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "connectionGranted");
                MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "connectionNotGranted");
                MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "ConnectionFailed");
                InitFirstPage(new ConnectionErrorPage());
            });
            // The listeners are registered before Open so that an outcome sent right after opening
            // is not missed; Setup and Init run first, then the credentials are set before Open.
            WebSocketWrapper.Instance.Setup(appId);
            WebSocketWrapper.Instance.Init();
            WebSocketWrapper.Instance.Username = username;
            WebSocketWrapper.Instance.Password = password;
            WebSocketWrapper.Instance.Open();
        }

        public void InitFirstPage(Page page)
        {
            // Init runs inside Task.Run, so the page swap is posted to the main thread; the page
            // is wrapped in a new NavigationPage that replaces the whole navigation stack.
            Device.BeginInvokeOnMainThread(() =>
            {
                Application.Current.MainPage = new NavigationPage(page);
            });
        }

    }
}
