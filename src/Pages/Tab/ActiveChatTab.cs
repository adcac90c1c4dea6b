using Xamarin.Forms;
using NorreNex.WebSockets;
using NorreNex.Pages.ViewModels;
using NorreNex.CustomRenderers;
using NorreNex.Views;

namespace NorreNex.Pages.Tab
{
	/// <summary>
	/// This class represent the active chats list page.
	/// </summary>
	public class ActiveChatTab : BasePage
	{
		/// <summary>
		/// Settings key holding "true" once the user has accepted the privacy notice.
		/// </summary>
		private const string PrivacyAcceptedKey = "PrivacyAccepted";

		/// <summary>
		/// The Model and ViewModel behind this page.
		/// </summary>
		NativeFriendListView listView;
		private ActiveChatTabViewModel ViewModel => (BindingContext as ActiveChatTabViewModel);

		/// <summary>
		/// This constructor will setting up the visual elements.
		/// </summary>
		public ActiveChatTab()
		{
			// The view model is set first because the list below reads ViewModel.ActiveFriendsList
			// through the BindingContext cast.
			BindingContext = new ActiveChatTabViewModel();

			Title = "Chat";

			listView = new NativeFriendListView
			{
				ItemsSource = ViewModel.ActiveFriendsList,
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
				if (e.SelectedItem == null)
				{
					return;
				}
				var friend = (Friend)e.SelectedItem;
				Navigation.PushAsync(new FriendChatPage(friend));
			};

			// Build the page: the list, with the privacy notice over it until it is accepted.
			var grid = new Grid();
			grid.Children.Add(listView);

			if (Settings.GetSetting(PrivacyAcceptedKey) != "true")
			{
				var privacyView = new SPrivacyView();
				privacyView.SPrivacyViewClosingEventHandler += (sender, e) =>
				{
					// The acceptance is stored, so the notice is not shown again at the next start.
					Settings.AddOrUpdateSetting(PrivacyAcceptedKey, "true");
					grid.Children.Remove(privacyView);
				};
				grid.Children.Add(privacyView);
			}

			Content = grid;
		}

		/// <summary>
		/// Handle the appearing of the page. 
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			ViewModel.LoadItemsCommand.Execute(null);

			// Reloads follow new messages and contact changes while the tab is shown.
			MessagingCenter.Subscribe<WebSocketWrapper, WebSockets.Messages.NewIncomingMessage>(this, "NewIncomingMessage", (sender, arg) => Reload());
			MessagingCenter.Subscribe<WebSocketWrapper>(this, "UpdateContact", (sender) => Reload());
		}

		/// <summary>
		/// The reload runs on the main thread, where the bound collection may be changed.
		/// </summary>
		private void Reload()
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
		}

		/// <summary>
		/// Handle the disappearing of the page. 
		/// </summary>
		protected override void OnDisappearing()
		{
			MessagingCenter.Unsubscribe<WebSocketWrapper, WebSockets.Messages.NewIncomingMessage>(this, "NewIncomingMessage");
			MessagingCenter.Unsubscribe<WebSocketWrapper>(this, "UpdateContact");
			base.OnDisappearing();
		}
	}
}
