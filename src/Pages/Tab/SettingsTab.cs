using Xamarin.Forms;
using NorreNex.WebSockets;
using NorreNex.Pages.ViewModels;
using NorreNex.Views;

namespace NorreNex.Pages.Tab
{
	/// <summary>
	/// This class represent the settings page: push notifications, app info, privacy and logout.
	/// </summary>
	public class SettingsTab : BasePage
	{
		/// <summary>
		/// The Model and ViewModel behind this page.
		/// </summary>
		private SettingsViewModel ViewModel => (BindingContext as SettingsViewModel);

		/// <summary>
		/// True while Active is being set from the server's reply, so that the switch moving with
		/// it does not send the request back.
		/// </summary>
		private bool updatingFromServer;

		/// <summary>
		/// This constructor will setting up the visual elements.
		/// </summary>
		public SettingsTab()
		{
			BindingContext = new SettingsViewModel(Navigation);
			this.SetBinding(TitleProperty, nameof(ViewModel.Title));
			this.SetBinding(IsBusyProperty, nameof(ViewModel.IsBusy));

			var pushSwitch = new Switch { VerticalOptions = LayoutOptions.Center };
			pushSwitch.SetBinding(Switch.IsToggledProperty, SettingsViewModel.ActivePropertyName);
			pushSwitch.Toggled += (sender, e) =>
			{
				if (updatingFromServer)
				{
					return;
				}
				WebSocketWrapper.Instance.HandleService(e.Value ? HandleService.Enable : HandleService.Disable);
			};

			var appInfoCell = new SViewCell("ic_icon_app.png", "Informazioni sull'app", "Versione e sviluppatore");
			appInfoCell.Tapped += (sender, e) => ViewModel.OpenAppInfoCommand.Execute(null);

			var privacyCell = new SViewCell("ic_privacy.png", "Privacy", "Informativa sulla privacy");
			privacyCell.Tapped += (sender, e) => ViewModel.ShowPrivacyCommand.Execute(null);

			var logoutCell = new SViewCell("logout.png", "Logout", "Disconnetti l'account");
			logoutCell.Tapped += (sender, e) => ViewModel.LogoutCommand.Execute(null);

			// Build the page.
			Content = new TableView
			{
				Intent = TableIntent.Settings,
				HasUnevenRows = true,
				Root = new TableRoot
				{
					new TableSection
					{
						new SSwitchViewCell("ic_stat_ic_notification.png", "Notifiche push", "Ricevi una notifica per i nuovi messaggi", pushSwitch),
						appInfoCell,
						privacyCell,
						logoutCell
					}
				}
			};
		}

		/// <summary>
		/// Handle the appearing of the page: the switch is set from the service's status.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The server answers every request, status or change, with the current mode.
			MessagingCenter.Subscribe<WebSocketWrapper, int>(this, "HandleService", (sender, mode) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					updatingFromServer = true;
					ViewModel.Active = mode == (int)HandleService.Enable;
					updatingFromServer = false;
				});
			});
			WebSocketWrapper.Instance.HandleService(HandleService.GetStatus);
		}

		/// <summary>
		/// Handle the disappearing of the page. 
		/// </summary>
		protected override void OnDisappearing()
		{
			MessagingCenter.Unsubscribe<WebSocketWrapper, int>(this, "HandleService");
			base.OnDisappearing();
		}
	}
}
