using System.Linq;
using NorreNex.Pages.Tab;
using NorreNex.WebSockets;
using Xamarin.Forms;

namespace NorreNex.Pages
{
	/// <summary>
	/// The main screen: the tabs of the active chats, the contacts, the distribution lists and
	/// the settings.
	/// </summary>
	public class MenuPage : TabbedPage
	{
		/// <summary>
		/// Sender of the push notification the app was opened from; empty otherwise.
		/// </summary>
		private string _userIdFromNotification;

		public MenuPage (string userId)
		{
			Title = "NorreNex";
			_userIdFromNotification = userId;

			Children.Add (new ActiveChatTab ());
			Children.Add (new ContactTab { Title = "Contatti" });
			Children.Add (new BroadcastTab ());
			Children.Add (new SettingsTab ());
		}

		protected override async void OnAppearing ()
		{
			base.OnAppearing ();

			// The sender's chat is opened only the first time the menu is shown, not on every
			// return to it.
			if (string.IsNullOrEmpty (_userIdFromNotification))
				return;

			var friend = ListStorage.Instance.Friends?.FirstOrDefault (f => f.UserId == _userIdFromNotification);
			_userIdFromNotification = string.Empty;
			if (friend != null)
				await Navigation.PushAsync (new FriendChatPage (friend));
		}
	}
}
