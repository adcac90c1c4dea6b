/*
 * Sets up the application shell. The constructor makes sure the "NorreNexStorage" group holds an
 * "appId", writing a new GUID only when the stored value is null or empty, so one id is kept
 * across restarts. It then shows a ConnectivityPage for the given user. OnStart subscribes to push
 * notification events and only writes debug lines for received, opened and dismissed
 * notifications; the token refresh handler is empty.
 */
using Xamarin.Forms;
using PerpetualEngine.Storage;
using NorreNex.FirebasePushNotification;
using NorreNex.Pages;
using System;
using NorreNex.WebSockets;

namespace NorreNex
{
    public class App : Application
    {
        public static Friend[] FriendsList { get; set; }

        public App(string userId)
        {
            var storage = SimpleStorage.EditGroup("NorreNexStorage");

            if (string.IsNullOrEmpty(storage.Get("appId")))
                storage.Put("appId", Guid.NewGuid().ToString());
            
            MainPage = new ConnectivityPage(userId);
        }

        protected override void OnStart()
        {
            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
            };
            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                System.Diagnostics.Debug.WriteLine("Received");
            };
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                System.Diagnostics.Debug.WriteLine("Opened");
            };
            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {
                System.Diagnostics.Debug.WriteLine("Dismissed");
            };
            base.OnStart();
        }

        protected override void OnSleep()
        {
            base.OnSleep();

        }

        protected override void OnResume()
        {

        }


    }
}
