/*
 * Shows the user's friends as a list whose rows bind LastMessage, Name and Online, and opens a
 * FriendChatPage for the tapped friend. The list reads its rows from the view model's FriendsList.
 * While the page is visible, it reloads the list when it appears and whenever WebSocketWrapper
 * sends a NewIncomingMessage or an UpdateContact message. OnDisappearing removes both
 * subscriptions, so those messages are not acted on while the page is hidden.
 */
using System;
using Xamarin.Forms;
using NorreNex.WebSockets;
using NorreNex.Pages.ViewModels;
using NorreNex.CustomRenderers;

namespace NorreNex.Pages.Tab
{
	/// <summary>
	/// This class represent the contact list page.
	/// </summary>
	public class ContactTab : BasePage
	{
		/// <summary>
		/// The Model and ViewModel behind this page.
		/// </summary>
		NativeFriendListView listView;
		private ContactTabViewModel ViewModel => (BindingContext as ContactTabViewModel);

		/// <summary>
		/// This constructor will setting up the visual elements.
		/// </summary>
		public ContactTab()
		{
			// This must run before the list view is built, because ViewModel casts BindingContext
			// and would otherwise be null when FriendsList is read.
			BindingContext = new ContactTabViewModel();

			listView = new NativeFriendListView
			{
				ItemsSource = ViewModel.FriendsList,
				ItemTemplate = new DataTemplate(() =>
				{
					var cell = new NativeFriendCell();
					cell.SetBinding(NativeFriendCell.LastMessageProperty, "LastMessage");
					cell.SetBinding(NativeFriendCell.NameProperty, "Name");
					cell.SetBinding(NativeFriendCell.OnlineProperty, "Online");
					return cell;
				})
			};
			listView.ItemSelected += (sender, e) =>
			{
				// When the selection is cleared, ItemSelected fires with a null item, which must
				// not open a chat.
				if (e.SelectedItem == null)
				{
					return;
				}
				var friend = (Friend)e.SelectedItem;
				Navigation.PushAsync(new FriendChatPage(friend));
			};

			// Build the page.
			Content = new StackLayout
			{
				Children = {
					listView
				}
			};
		}

		/// <summary>
		/// Handle the appearing of the page. 
		/// </summary>
		protected override void OnAppearing()
		{
            base.OnAppearing();
            ViewModel.LoadItemsCommand.Execute(null);

			// These subscriptions are paired with the Unsubscribe calls in OnDisappearing.
			MessagingCenter.Subscribe<WebSocketWrapper, WebSockets.Messages.NewIncomingMessage>(this, "NewIncomingMessage", (sender, arg) =>
			{
				// The list and its bound collection are changed only on the main thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					if(listView != null)
					{
						listView.BeginRefresh();
						ViewModel.LoadItemsCommand.Execute(null);
						listView.EndRefresh();
					}
				});
			});
			MessagingCenter.Subscribe<WebSocketWrapper>(this, "UpdateContact", (sender) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					if(listView != null)
					{
						listView.BeginRefresh();
						ViewModel.LoadItemsCommand.Execute(null);
						listView.EndRefresh();
					}

				});
			});
		}

		/// <summary>
		/// Handle the disappearing of the page. 
		/// </summary>
		protected override void OnDisappearing()
        {
            // The type arguments and message name must match the Subscribe call exactly, or the
            // subscription stays active.
            MessagingCenter.Unsubscribe<WebSocketWrapper, WebSockets.Messages.NewIncomingMessage>(this, "NewIncomingMessage");
            MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "UpdateContact");
            base.OnDisappearing();
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
			if (e.SelectedItem == null)
			{
				return;
			}
			var friend = (Friend)e.SelectedItem;
			Navigation.PushAsync(new FriendChatPage(friend));
		}
	}
}
