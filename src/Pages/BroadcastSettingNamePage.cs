/*
 * Asks for the name of a new broadcast list for friends chosen on the previous page. Create checks
 * the entry, stores the name, builds the users list in the view model and sends a creation
 * request. When the reply "NewBroadcastCompleted" arrives with an int, the list is saved under
 * that value and both this page and the one beneath it are closed. All subscriptions exist only
 * between appearing and disappearing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorreNex.Droid.LocalNotifications;
using NorreNex.LocalNotifications;
using NorreNex.Pages.ViewModels;
using NorreNex.WebSockets;
using NorreNex.WebSockets.Messages;
using Xamarin.Forms;

namespace NorreNex.Pages
{
    public class BroadcastSettingNamePage : BasePage
    {
        private BroadcastSettingNameViewModel ViewModel
        {
            get { return BindingContext as BroadcastSettingNameViewModel; }
        }

        private Entry entry;
        
        public BroadcastSettingNamePage(List<string> friends)
        {
            Title = "Inserisci il nome";
            
            BindingContext = new BroadcastSettingNameViewModel();
            // Set after BindingContext, since ViewModel is null until then.
            ViewModel.FriendsSelected = friends;
            
            var savebutton = new ToolbarItem
            {
                Text = "Crea",
                Command = new Command(CreateNewBroadcast)
            };
            ToolbarItems.Add(savebutton);

            entry = new Entry()
            {
                Placeholder = "Inserisci il nome"
            };

            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(10, 0, 10, 0)
            };
            
            stackLayout.Children.Add(new Label
            {
                Text = "Inserisci il nome della lista di distribuzione: "
            });
            
            stackLayout.Children.Add(entry);

            Content = stackLayout;
        }

        private void CreateNewBroadcast()
        {
            // Null or empty text is rejected, but whitespace-only text passes.
            if (entry.Text != null && entry.Text.Length > 0)
            {
                ViewModel.Name = entry.Text;
                
                // Must run before UsersList is read on the next line and again in the completion
                // handler.
                ViewModel.MakeUsersList();
                
                WebSocketWrapper.Instance.CreateNewBroadcastList(ViewModel.FriendsSelected, ViewModel.Name, ViewModel.UsersList);
            }
            else
            {
                DisplayAlert("Attenzione", "Inserisci il nome", "OK");
            }
        }

        protected override void OnAppearing()
        {
            // Registered only while the page is visible, so a completion that arrives after it
            // disappears is not handled. The int from the message goes to SaveBroadcastList
            // together with the name and users list kept in the view model.
            MessagingCenter.Subscribe<WebSocketWrapper, int>(this, "NewBroadcastCompleted", (sender, arg) =>
            {
                WebSocketWrapper.Instance.SaveBroadcastList(arg, ViewModel.Name, ViewModel.UsersList);
                
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Count-2 is the page beneath this one. Removing it first lets PopAsync return
                    // two levels: [Root, Select, Name] becomes [Root, Name] and then [Root].
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);

                    Navigation.PopAsync();
                });
            });

            MessagingCenter.Subscribe<WebSocketWrapper, NewIncomingMessage>(this, "NewIncomingMessage", (sender, arg) =>
            {
                var friend = ListStorage.Instance.Friends.SingleOrDefault(f =>
                    f.UserId == arg.SendId);
                if (friend != null)
                {
                    CrossLocalNotifications.Current.Show(friend.Name, arg.Text, friend, 0);
                }
            });
            
            MessagingCenter.Subscribe<GroupNotificationBroadcastReceiver>(this, "LocalGroupNotification", sender =>
            {
                // Here a group notification returns to the root page, not just one level back.
                Navigation.PopToRootAsync();
            });
            
            MessagingCenter.Subscribe<NotificationBroadcastReceiver, Friend>(this, "LocalNotification", async (sender, arg) =>
            {
                // Count is read again after the first removal, so the top two pages go before the
                // chat is pushed.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                await Navigation.PushAsync(new FriendChatPage(arg));
            });
            
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Undoes all four subscriptions made in OnAppearing.
            MessagingCenter.Unsubscribe<WebSocketWrapper, int>(this, "NewBroadcastCompleted");
            MessagingCenter.Unsubscribe<WebSocketWrapper, NewIncomingMessage>(this, "NewIncomingMessage");
            MessagingCenter.Unsubscribe<GroupNotificationBroadcastReceiver>(this, "LocalGroupNotification");
            MessagingCenter.Unsubscribe<NotificationBroadcastReceiver, Friend>(this, "LocalNotification");
            
            base.OnDisappearing();
        }
    }
}
