/*
 * Shows a one-to-one chat with a friend, loading its history through the shared WebSocketWrapper
 * and keeping it current through MessagingCenter messages. The constructor builds the toolbar, a
 * list bound to ChatViewModel.Messages and an InputBox. OnAppearing requests the latest messages
 * and subscribes to sent, status, incoming, deletion, reconnection and notification messages, and
 * OnDisappearing removes those subscriptions. lessRecentTime records the time of the oldest loaded
 * message and is the cursor for the "Meno recenti" request. Messages are applied to the view model
 * inside Device.BeginInvokeOnMainThread, and a friend's messages below status 3 are confirmed with
 * status 3 as they are added.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using NorreNex.Chat;
using NorreNex.CustomRenderers;
using NorreNex.Droid.LocalNotifications;
using NorreNex.LocalNotifications;
using NorreNex.Pages.ViewModels;
using NorreNex.WebSockets;
using NorreNex.WebSockets.Messages;
using Xamarin.Forms;

namespace NorreNex.Pages
{
	public class FriendChatPage : BasePage {
		private Friend _friend;
		private NativeChatListView _chatList;
		/// <summary>
		/// Time of the oldest message known to the page; 0 means none yet. LoadChat,
		/// LessRecent_Clicked and the first sent or received message set it.
		/// </summary>
		private long lessRecentTime;

		private ChatViewModel ViewModel {
			get { return BindingContext as ChatViewModel; }
		}

		public FriendChatPage (Friend friend)
		{
			_friend = friend;
			Title = _friend.Name;
			BindingContext = new ChatViewModel ();

			var deleteItem = new ToolbarItem {
				Text = "Elimina Messaggi",
				Command = new Command (DeleteChat),
				Order = ToolbarItemOrder.Secondary
			};
			ToolbarItems.Add (deleteItem);

			// The call button is added only when Phone is not the empty string.
			if (_friend.Phone != string.Empty) {
				var callItem = new ToolbarItem {
					Icon = "call.png",
					Command = new Command (CallFriend),
					Order = ToolbarItemOrder.Primary
				};
				ToolbarItems.Add (callItem);
			}

			// Each cell binds DateHour, AuthorName, Text and Status of a message in
			// ViewModel.Messages.
			_chatList = new NativeChatListView {
				ItemsSource = ViewModel.Messages,
				ItemTemplate = new DataTemplate (() => {
					var cell = new NativeMessageCell ();
					cell.SetBinding (NativeMessageCell.TimestampProperty, "DateHour");
					cell.SetBinding (NativeMessageCell.AuthorNameProperty, "AuthorName");
					cell.SetBinding (NativeMessageCell.TextProperty, "Text");
					cell.SetBinding (NativeMessageCell.StatusProperty, "Status");
					return cell;
				}),
				SeparatorVisibility = SeparatorVisibility.None
			};

			var lessRecentButton = new Button { Text = "Meno recenti" };
			lessRecentButton.Clicked += LessRecent_Clicked;
			// The button sits in the list header, so older messages are requested from the top of
			// the chat.
			_chatList.Header = new StackLayout {
				Padding = new Thickness (5, 10, 5, 0),
				Children = { lessRecentButton }
			};

			AddCollectionChangeHandler ();

			Content = new StackLayout {
				Children = {
					new StackLayout {
						VerticalOptions = LayoutOptions.FillAndExpand,
						Orientation = StackOrientation.Vertical,
						Children = { _chatList }
					},
					new InputBox ()
				}
			};
		}

		private void AddCollectionChangeHandler ()
		{
			// Adds at a starting index above 0 scroll to the last message without animation;
			// changes at index 0, and resets or removals that report -1, do not scroll.
			ViewModel.Messages.CollectionChanged += (object sender, NotifyCollectionChangedEventArgs e) => {
				if (e.NewStartingIndex > 0)
					_chatList.ScrollTo (ViewModel.Messages.Last (), ScrollToPosition.End, false);
			};
		}

		private void LessRecent_Clicked (object sender, EventArgs e)
		{
			// The subscription is made before the request so the reply is not missed, and the
			// handler unsubscribes itself after the first batch, so each click handles one reply.
			MessagingCenter.Subscribe<WebSocketWrapper, Message[]> (this, "MessageListLessRecentReceived", (wrapper, arg) => {
				foreach (var message in arg) {
					// A message is marked as mine when its Recvid is the friend, meaning it was
					// sent to them.
					message.IsMine = _friend.UserId == message.Recvid;
					message.AuthorName = message.IsMine ? "Io" : _friend.Nick;
					AddLessRecentMessage (message);
				}
				// The last element becomes the new cursor, so the batch is read as running from
				// newer to older.
				if (arg != null && arg.Length != 0)
					lessRecentTime = arg [arg.Length - 1].Time;
				MessagingCenter.Unsubscribe<WebSocketWrapper, Message[]> (this, "MessageListLessRecentReceived");
			});
			WebSocketWrapper.Instance.GetPastMessageList (_friend.UserId, (int) lessRecentTime);
		}

		private void AddLessRecentMessage (Message msg)
		{
			Device.BeginInvokeOnMainThread (() => {
				if (!msg.IsMine && msg.Status < 3)
					WebSocketWrapper.Instance.SendMessageConfirm (msg.Recvid, msg.MessageId, 3);
				ViewModel.InsertItemCommand.Execute (msg);
			});
		}

		private void LoadChat ()
		{
			MessagingCenter.Subscribe<WebSocketWrapper, Message[]> (this, "MessageListReceived", (sender, arg) => {
				// After reversing, messages are appended oldest first and arg[0] is the oldest: a
				// reply of times [30, 20, 10] is added as 10, 20, 30 and lessRecentTime becomes
				// 10.
				Array.Reverse (arg);
				foreach (var message in arg) {
					message.IsMine = _friend.UserId == message.Recvid;
					message.AuthorName = message.IsMine ? "Io" : _friend.Nick;
					AddMessage (message);
				}
				if (arg != null && arg.Length != 0)
					lessRecentTime = arg [0].Time;
				MessagingCenter.Unsubscribe<WebSocketWrapper, Message[]> (this, "MessageListReceived");
			});
			WebSocketWrapper.Instance.GetMessageList (_friend.UserId, 0);
		}

		private void AddMessage (Message msg)
		{
			// Only the friend's messages below status 3 get a status-3 confirmation before being
			// added.
			Device.BeginInvokeOnMainThread (() => {
				if (!msg.IsMine && msg.Status < 3)
					WebSocketWrapper.Instance.SendMessageConfirm (msg.Recvid, msg.MessageId, 3);
				ViewModel.AddItemCommand.Execute (msg);
			});
		}

		private async void DeleteChat ()
		{
			// The chat is deleted only on "Si"; the page is popped later, when "ChatDeleted"
			// arrives.
			if (await DisplayAlert ("Attenzione", "Vuoi cancellare i messaggi di questa chat?", "Si", "No"))
				WebSocketWrapper.Instance.DeleteChat (_friend.UserId);
		}

		private void CallFriend ()
		{
			Device.OpenUri (new Uri (string.Format ("tel:{0}", _friend.Phone)));
		}

		protected override void OnAppearing ()
		{
			// Local notifications are cleared whenever the chat is shown.
			CrossLocalNotifications.Current.CancelAll ();
			LoadChat ();

			// A message from InputBox is shown locally before it is sent to the server, and it
			// sets the cursor if nothing was loaded yet.
			MessagingCenter.Subscribe<InputBox, Message> (this, "messageSent", (sender, model) => {
				if (_chatList != null)
					AddMessage (model);
				if (lessRecentTime == 0L)
					lessRecentTime = model.Time;
				WebSocketWrapper.Instance.SendMessage (model.Text, _friend.UserId);
			});

			MessagingCenter.Subscribe<WebSocketWrapper, UpdateStatusMessage> (this, "UpdateStatusMessage", (sender, arg) => {
				if (_chatList != null) {
					Device.BeginInvokeOnMainThread (() => {
						ViewModel.UpdateItemCommand.Execute (arg);
					});
				}
			});

			MessagingCenter.Subscribe<WebSocketWrapper, NewIncomingMessage> (this, "NewIncomingMessage", (sender, arg) => {
				// A message from another user does not enter this chat; it raises a local
				// notification, but only if the sender is among ListStorage friends.
				if (arg.SendId != _friend.UserId) {
					var otherFriend = ListStorage.Instance.Friends.SingleOrDefault (f => f.UserId == arg.SendId);
					if (otherFriend != null)
						CrossLocalNotifications.Current.Show (otherFriend.Name, arg.Text, otherFriend, 0);
				} else {
					var message = new Message {
						AuthorName = _friend.Nick,
						IsMine = false,
						MessageId = arg.MessageId,
						Recvid = arg.SendId,
						Status = 0,
						Text = arg.Text,
						Time = arg.Time
					};
					if (_chatList != null)
						AddMessage (message);
					if (lessRecentTime == 0L)
						lessRecentTime = message.Time;
				}
			});

			// Builds a message marked as mine with Self set, and shows it only when its SendId is
			// this friend.
			MessagingCenter.Subscribe<WebSocketWrapper, NewIncomingMessage> (this, "NewSelIncomingMessage", (sender, arg) => {
				var message = new Message {
					AuthorName = "Io",
					IsMine = true,
					MessageId = arg.MessageId,
					Recvid = arg.SendId,
					Status = 0,
					Text = arg.Text,
					Time = arg.Time,
					Self = true
				};
				if (_chatList != null && arg.SendId == _friend.UserId)
					AddMessage (message);
			});

			MessagingCenter.Subscribe<WebSocketWrapper> (this, "ChatDeleted", sender => {
				Device.BeginInvokeOnMainThread (() => {
					Navigation.PopAsync ();
				});
			});

			// On reconnection the list is cleared before LoadChat so the history is not added
			// twice.
			MessagingCenter.Subscribe<WebSocketWrapper> (this, "connectionGranted", sender => {
				Device.BeginInvokeOnMainThread (() => {
					ViewModel.Messages.Clear ();
					LoadChat ();
				});
			});

			// Removes the top page of the navigation stack and pushes a chat for the friend
			// carried by the notification.
			MessagingCenter.Subscribe<NotificationBroadcastReceiver, Friend> (this, "LocalNotification", async (sender, arg) => {
				Navigation.RemovePage (Navigation.NavigationStack [Navigation.NavigationStack.Count - 1]);
				await Navigation.PushAsync (new FriendChatPage (arg));
			});

			MessagingCenter.Subscribe<GroupNotificationBroadcastReceiver> (this, "LocalGroupNotification", sender => {
				Navigation.PopAsync ();
			});

			base.OnAppearing ();
		}

		protected override void OnDisappearing ()
		{
			// Removes every subscription made in OnAppearing so a later OnAppearing does not
			// register them twice; the two list subscriptions remove themselves.
			MessagingCenter.Unsubscribe<InputBox, Message> (this, "messageSent");
			MessagingCenter.Unsubscribe<WebSocketWrapper, UpdateStatusMessage> (this, "UpdateStatusMessage");
			MessagingCenter.Unsubscribe<WebSocketWrapper, NewIncomingMessage> (this, "NewIncomingMessage");
			MessagingCenter.Unsubscribe<WebSocketWrapper, NewIncomingMessage> (this, "NewSelIncomingMessage");
			MessagingCenter.Unsubscribe<WebSocketWrapper> (this, "ChatDeleted");
			MessagingCenter.Unsubscribe<WebSocketWrapper> (this, "connectionGranted");
			MessagingCenter.Unsubscribe<GroupNotificationBroadcastReceiver> (this, "LocalGroupNotification");
			MessagingCenter.Unsubscribe<NotificationBroadcastReceiver, Friend> (this, "LocalNotification");
			base.OnDisappearing ();
		}
	}
}
