/*
 * Shows the messages of one broadcast list as a chat and lets the user send new ones to all of its
 * recipients. The newest page of history is requested from WebSocketWrapper, and each reply
 * arrives through a MessagingCenter subscription that removes itself after the first reply.
 * lessRecentTime keeps the time of the oldest loaded message, so the header button can ask for the
 * page before it. Handlers for sent messages, deletion and notifications are subscribed in
 * OnAppearing and removed in OnDisappearing.
 */
using System;
using System.Linq;
using NorreNex.Chat;
using NorreNex.Droid.LocalNotifications;
using NorreNex.LocalNotifications;
using NorreNex.WebSockets;
using NorreNex.WebSockets.Messages;
using Xamarin.Forms;
using NativeMessageCell = NorreNex.CustomRenderers.NativeMessageCell;
using NativeChatListView = NorreNex.CustomRenderers.NativeChatListView;

namespace NorreNex.Pages
{
    public class BroadcastChatPage : BasePage
    {
        Broadcast _broadcast;
        NativeChatListView _chatList;
        /// <summary>
        /// Time of the oldest message shown, used as the cursor for older pages; it stays 0 until a
        /// history reply or a first sent message sets it.
        /// </summary>
        long lessRecentTime;

        /// <summary>
        /// Resolved through "as" on each access, so it is null if the BindingContext ever holds
        /// another type.
        /// </summary>
        Pages.ViewModels.ChatViewModel ViewModel => BindingContext as Pages.ViewModels.ChatViewModel;
        public BroadcastChatPage(Broadcast broadcast)
        {
            _broadcast = broadcast;
            Title = broadcast.Name;
            BindingContext = new Pages.ViewModels.ChatViewModel();

            ToolbarItem editItem = new ToolbarItem
            {
                Text = "Modifica",
                Command = new Command(EditBroadcast),
                Order = ToolbarItemOrder.Secondary,
            };
            ToolbarItem deleteItem = new ToolbarItem
            {
                Text = "Elimina",
                Command = new Command(DeleteBroadcast),
                Order = ToolbarItemOrder.Secondary,
            };
            ToolbarItems.Add(editItem);
            ToolbarItems.Add(deleteItem);

            // Each cell binds to the DateHour, AuthorName, Text and Status properties of a message
            // item.
            _chatList = new NativeChatListView()
            {
                ItemsSource = ViewModel.Messages,
                ItemTemplate = new DataTemplate(() =>
                {
                    var view = new NativeMessageCell();
                    view.SetBinding(NativeMessageCell.TimestampProperty, "DateHour");
                    view.SetBinding(NativeMessageCell.AuthorNameProperty, "AuthorName");
                    view.SetBinding(NativeMessageCell.TextProperty, "Text");
                    view.SetBinding(NativeMessageCell.StatusProperty, "Status");
                    return view;
                }),
                SeparatorVisibility = SeparatorVisibility.None,
            };
            Button lessRecentButton = new Button { Text = "Meno recenti" };
            lessRecentButton.Clicked += LessRecent_Clicked;
            // The button sits in the list header, above the oldest message, where older messages
            // are added.
            _chatList.Header = new StackLayout { Padding = new Thickness(5, 10, 5, 0), Children = { lessRecentButton } };

            AddCollectionChangeHandler();

            Content = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            _chatList
                            }
                    },
                    new Chat.InputBox()
                }
            };
        }

        void AddCollectionChangeHandler()
        {
            // A change whose new items start at index 0 does not scroll, so prepending older
            // messages keeps the reader's place; other changes, such as appends, jump to the last
            // message.
            ViewModel.Messages.CollectionChanged += delegate (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                if (e.NewStartingIndex != 0) //not "LoadMore"
                    _chatList.ScrollTo(ViewModel.Messages.Last(), position: ScrollToPosition.End, animated: false);
            };
        }

        private void LessRecent_Clicked(object sender, EventArgs e)
        {
            // The handler is subscribed before the request is sent, so the reply cannot arrive
            // unheard, and it unsubscribes itself so later replies are not handled twice.
            MessagingCenter.Subscribe<WebSocketWrapper, Message[]>(this, "BroadcastMessageListReceived", (wrapper, arg) =>
            {
                foreach (Message msg in arg)
                {
                    // Every message in a broadcast is shown as the user's own.
                    msg.IsMine = true;
                    msg.AuthorName = "Io";
                    AddLessRecentMessage(msg);
                }

                // The last element of the reply becomes the new cursor; for a reply with times 50,
                // 40, 30, lessRecentTime becomes 30.
                if (arg != null && arg.Length > 0) lessRecentTime = arg[arg.Length - 1].Time;
                MessagingCenter.Unsubscribe<WebSocketWrapper, Message[]>(this, "BroadcastMessageListReceived");
            });
            WebSocketWrapper.Instance.GetBroadcastMessageList(_broadcast.Id, (int)lessRecentTime);
        }

        void AddLessRecentMessage(Message msg)
        {
            // The MessagingCenter callback may run off the UI thread, and the bound collection
            // must be changed on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                ViewModel.InsertItemCommand.Execute(msg);
            });

        }

        void LoadChat()
        {
            MessagingCenter.Subscribe<WebSocketWrapper, Message[]>(this, "BroadcastMessageListReceived", (sender, arg) =>
            {
                // The reply is reversed before each message is appended; a reply with times 50,
                // 40, 30 is added as 30, 40, 50 and leaves the oldest, 30, at index 0.
                Array.Reverse(arg);

                foreach (Message msg in arg)
                {
                    msg.IsMine = true;
                    msg.AuthorName = "Io";
                    AddMessage(msg);
                }

                // After the reversal, arg[0] is the same element that LessRecent_Clicked reads as
                // the last one, so both pick the oldest message.
                if (arg != null && arg.Length > 0) lessRecentTime = arg[0].Time;
                MessagingCenter.Unsubscribe<WebSocketWrapper, Message[]>(this, "BroadcastMessageListReceived");
            });
            // A time of 0 requests the most recent page rather than one before a cursor.
            WebSocketWrapper.Instance.GetBroadcastMessageList(_broadcast.Id, 0);

        }

        void AddMessage(Message msg)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ViewModel.AddItemCommand.Execute(msg);
            });

        }

        void EditBroadcast()
        {
            // The editing page reports the new users list, and it is stored so later sends at
            // SendBroadcastMessage reach the updated recipients.
            MessagingCenter.Subscribe<BroadcastEditingPage, string>(this, "usersListChanged", (sender, usersList) =>
            {
                _broadcast.UsersList = usersList;
                MessagingCenter.Unsubscribe<BroadcastEditingPage, string>(this, "usersListChanged");
            });
            Navigation.PushAsync(new BroadcastEditingPage(_broadcast));
        }

        async void DeleteBroadcast()
        {
            if (await DisplayAlert("Attenzione", "Vuoi cancellare questa lista di distribuzione?", "Si", "No"))
            {
                // This only sends the delete request; the page leaves when the "BroadcastDeleted"
                // reply is handled in OnAppearing.
                WebSocketWrapper.Instance.DeleteBroadcastList(_broadcast.Id);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The latest page is loaded only while nothing is shown, so returning to this screen (for
            // example from the editing page) does not add those messages again.
            if (ViewModel.Messages.Count == 0)
                LoadChat();
            MessagingCenter.Subscribe<WebSocketWrapper, NewIncomingMessage>(this, "NewIncomingMessage", (sender, arg) =>
            {

                // A notification is shown only for a sender found among the stored friends;
                // unknown senders are ignored.
                Friend friend = ListStorage.Instance.Friends.SingleOrDefault(f => f.UserId == arg.SendId);
                if (friend != null)
                    CrossLocalNotifications.Current.Show(friend.Name, arg.Text, friend);
            });
            MessagingCenter.Subscribe<InputBox, Message>(this, "messageSent", (sender, model) =>
            {
                if (_chatList != null)
                    AddMessage(model);

                // With no history loaded, the first sent message's time becomes the cursor for
                // older pages.
                if (lessRecentTime == 0)
                {
                    lessRecentTime = model.Time;
                }

                WebSocketWrapper.Instance.SendBroadcastMessage(model.Text, _broadcast.UsersList, _broadcast.Id);
            });
            MessagingCenter.Subscribe<WebSocketWrapper>(this, "BroadcastDeleted", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.PopAsync();
                });
            });
            MessagingCenter.Subscribe<GroupNotificationBroadcastReceiver>(this, "LocalGroupNotification", (sender) =>
            {
                Navigation.PopAsync();
            });
            MessagingCenter.Subscribe<NotificationBroadcastReceiver, Friend>(this, "LocalNotification", async (sender, arg) =>
            {
                // The top page is removed before the friend chat is pushed, so the chat replaces
                // it instead of stacking above it.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                await Navigation.PushAsync(new FriendChatPage(arg));
            });
        }

        /// <summary>
        /// Removing these handlers stops them from acting while another page is on top, and lets
        /// the next OnAppearing subscribe them again.
        /// </summary>
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<WebSocketWrapper, NewIncomingMessage>(this, "NewIncomingMessage");
            MessagingCenter.Unsubscribe<InputBox, Message>(this, "messageSent");
            MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "BroadcastDeleted");
            MessagingCenter.Unsubscribe<GroupNotificationBroadcastReceiver>(this, "LocalGroupNotification");
            MessagingCenter.Unsubscribe<NotificationBroadcastReceiver, Friend>(this, "LocalNotification");
            base.OnDisappearing();
        }
    }
}
