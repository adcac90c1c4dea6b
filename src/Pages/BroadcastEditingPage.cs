/*
 * Lets the user change who belongs to an existing broadcast list. The constructor builds a save
 * toolbar item and a list of friends bound to a new view model. On first appearance the
 * broadcast's semicolon-separated UsersList is split to preselect friends. Saving joins the
 * selection back into that format and sends it through the WebSocket wrapper, then waits for a
 * "BroadcastEdited" message to close the page and publish the new list as "usersListChanged".
 * While visible, the page also reacts to notification and incoming-message messages, and it drops
 * them when it disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorreNex.Droid.LocalNotifications;
using NorreNex.LocalNotifications;
using NorreNex.Pages.Elements;
using NorreNex.Pages.ViewModels;
using NorreNex.WebSockets;
using NorreNex.WebSockets.Messages;
using Xamarin.Forms;

namespace NorreNex.Pages
{
    public class BroadcastEditingPage : BasePage
    {
        /// <summary>
        /// Yields null if BindingContext holds any other type; the constructor sets it before the
        /// first read.
        /// </summary>
        private BroadcastCreationViewModel ViewModel
        {
            get { return BindingContext as BroadcastCreationViewModel; }
        }

        private Broadcast _broadcast;
        
        public BroadcastEditingPage(Broadcast broadcast)
        {
            _broadcast = broadcast;
            
            var saveButton = new ToolbarItem
            {
                Text = "Salva",
                Command = new Command(EditBroadcast)
            };
            ToolbarItems.Add(saveButton);

            // Must precede the ListView below, which reads ViewModel.Friends; otherwise ViewModel
            // is null and that read throws.
            BindingContext = new BroadcastCreationViewModel();

            var friendsListView = new ListView
            {
                ItemsSource = ViewModel.Friends,
                ItemTemplate = new DataTemplate(typeof(CustomSwitchCell))
            };
            // The binding is set on the template, so each generated cell shows its item's Name.
            friendsListView.ItemTemplate.SetBinding(SwitchCell.TextProperty, "Name");

            var stackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            
            stackLayout.Children.Add(new Label
            {
                Text = "Seleziona i candidati da aggiungere alla lista di distribuzione",
                HorizontalTextAlignment = TextAlignment.Center
            });
            
            stackLayout.Children.Add(friendsListView);

            Content = stackLayout;
        }

        private void EditBroadcast()
        {
            // With nothing selected, no request is sent and the broadcast is left untouched.
            if (ViewModel.FriendsSelected.Count > 0)
            {
                // The handler is registered before the request goes out, so a fast reply is not
                // lost, and it removes itself on the first reply.
                MessagingCenter.Subscribe<WebSocketWrapper>(this, "BroadcastEdited", sender =>
                {
                    MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "BroadcastEdited");
                    
                    // Navigation touches the UI, so it is marshalled to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PopAsync();
                        // Publishes the list stored in the step below, which is the one just sent
                        // to the server.
                        MessagingCenter.Send<BroadcastEditingPage, string>(this, "usersListChanged", _broadcast.UsersList);
                    });
                });
                
                // The local broadcast is changed before the server confirms, so it keeps the new
                // list even if no confirmation arrives.
                _broadcast.UsersList = MakeUsersListString(ViewModel.FriendsSelected);
                
                WebSocketWrapper.Instance.EditBroadcastList(_broadcast.Id, _broadcast.Name, _broadcast.UsersList);
            }
            else
            {
                DisplayAlert("Attenzione", "Seleziona almeno un candidato", "OK");
            }
        }
        
        /// <summary>
        /// Joins with ';' and adds no trailing separator: ["a","b","c"] gives "a;" then "a;b;" then
        /// "a;b;c". An empty list gives "".
        /// </summary>
        private string MakeUsersListString(List<string> friends)
        {
            var usersList = "";
            
            for (var i = 0; i < friends.Count; i++)
            {
                usersList += friends[i];
                if (i != friends.Count - 1)
                {
                    usersList += ";";
                }
            }

            return usersList;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Friends is empty only on the first appearance, so the preselection is set up once; the
            // subscriptions, removed on each disappearance, are made again each time the page comes
            // back into view.
            if (ViewModel != null && ViewModel.Friends.Count == 0)
            {
                // Reverses MakeUsersListString: "a;b" gives ["a","b"]. An empty UsersList gives a
                // single empty entry.
                var friendSelected = _broadcast.UsersList.Split(';');
                
                var friends = new List<string>();
                foreach (var friend in friendSelected)
                {
                    friends.Add(friend);
                }

                ViewModel.FriendsSelected = friends;
                
                ViewModel.LoadItemsCommand.Execute(null);
            }

            MessagingCenter.Subscribe<GroupNotificationBroadcastReceiver>(this, "LocalGroupNotification", sender =>
            {
                Navigation.PopAsync();
            });
            
            MessagingCenter.Subscribe<NotificationBroadcastReceiver, Friend>(this, "LocalNotification", async (sender, arg) =>
            {
                // Count is read again after the first removal, so the top two pages (this one and
                // the one beneath it) are removed before the chat is pushed. The stack therefore
                // needs at least two pages here.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                await Navigation.PushAsync(new FriendChatPage(arg));
            });
            
            MessagingCenter.Subscribe<WebSocketWrapper, NewIncomingMessage>(this, "NewIncomingMessage", (sender, arg) =>
            {
                // SingleOrDefault throws if two friends share the sender id. If no friend matches,
                // no notification is shown.
                var friend = ListStorage.Instance.Friends.SingleOrDefault(f =>
                    f.UserId == arg.SendId);
                if (friend != null)
                {
                    CrossLocalNotifications.Current.Show(friend.Name, arg.Text, friend, 0);
                }
            });
        }

        /// <summary>
        /// Undoes the three subscriptions made in OnAppearing, so a hidden page does not react to
        /// them.
        /// </summary>
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<WebSocketWrapper, NewIncomingMessage>(this, "NewIncomingMessage");
            MessagingCenter.Unsubscribe<GroupNotificationBroadcastReceiver>(this, "LocalGroupNotification");
            MessagingCenter.Unsubscribe<NotificationBroadcastReceiver, Friend>(this, "LocalNotification");
            base.OnDisappearing();
        }
    }
}
