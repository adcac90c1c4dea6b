/*
 * Collects a username and password, opens the shared WebSocketWrapper with them and reacts to the
 * connection outcome. Login runs Setup with the appId from the "NorreNexStorage" group and Init,
 * then sets the credentials and calls Open. The three outcome messages are subscribed in
 * OnAppearing and removed in OnDisappearing. On success the credentials are saved and MainPage
 * becomes a MenuPage; on rejection the form is cleared with an alert; on failure the user can
 * retry or is taken to ConnectionErrorPage.
 */
using PerpetualEngine.Storage;
using NorreNex.Behaviors;
using NorreNex.WebSockets;
using Xamarin.Forms;

namespace NorreNex.Pages
{
	public class LoginPage : ContentPage {
		private Entry username;
		private Entry password;
		private Button submit;

		private const string LOGINTEXT = "Inserisci username e password utilizzati per accedere all'Area personale del sito www.portale.example:";

		/// <summary>
		/// Serves as BindingContext; the activity indicator follows its Connecting value.
		/// </summary>
		public LoginStatus LoginStatus { get; set; }

		public LoginPage ()
		{
			Title = "NorreNex";
			LoginStatus = new LoginStatus ();
			BindingContext = LoginStatus;
			MakeLoginForm ();

			double fontSize;
			// On iOS the label text is 6 smaller than the default size.
			switch (Device.RuntimePlatform) {
			case "iOS":
				fontSize = Device.GetNamedSize (NamedSize.Default, typeof (Label)) - 6;
				break;
			case "Android":
				fontSize = Device.GetNamedSize (NamedSize.Default, typeof (Label));
				break;
			default:
				fontSize = Device.GetNamedSize (NamedSize.Default, typeof (Label));
				break;
			}

			var indicator = new ActivityIndicator ();
			indicator.SetBinding (ActivityIndicator.IsRunningProperty, "Connecting");

			Content = new ScrollView {
				Content = new StackLayout {
					VerticalOptions = LayoutOptions.Center,
					Padding = new Thickness (10, 0, 10, 0),
					Children = {
						new Label { Text = LOGINTEXT, FontSize = fontSize },
						username,
						password,
						submit,
						indicator
					}
				}
			};
		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			MessagingCenter.Subscribe<WebSocketWrapper> (this, "connectionGranted", sender => {
				Device.BeginInvokeOnMainThread (() => {
					// The entered values are stored before ResetForm clears the fields on a later
					// main-thread pass.
					var storage = SimpleStorage.EditGroup ("NorreNexStorage");
					storage.Put ("usrn", username.Text);
					storage.Put ("pwd", password.Text);
					LoginStatus.Connecting = false;
					ResetForm (false);
					Application.Current.MainPage = new NavigationPage (new MenuPage (string.Empty));
				});
			});

			// This handler is not dispatched to the main thread; ResetForm does its own dispatch.
			MessagingCenter.Subscribe<WebSocketWrapper> (this, "connectionNotGranted", sender => {
				LoginStatus.Connecting = false;
				WebSocketWrapper.Instance.Close ();
				ResetForm (true);
			});

			MessagingCenter.Subscribe<WebSocketWrapper> (this, "ConnectionFailed", sender => {
				Device.BeginInvokeOnMainThread (async () => {
					// "Riprova" reruns Setup, Init and Open with the stored appId; Username and
					// Password are not set again here.
					if (await DisplayAlert ("Attenzione!", "Connessione al servizio non disponibile.", "Riprova", "Annulla")) {
						string appId = SimpleStorage.EditGroup ("NorreNexStorage").Get ("appId");
						WebSocketWrapper.Instance.Setup (appId);
						WebSocketWrapper.Instance.Init ();
						WebSocketWrapper.Instance.Open ();
					} else {
						// After a second alert the root page is replaced by ConnectionErrorPage.
						await DisplayAlert ("Attenzione!", "La connessione al servizio non è disponibile. Verifica la connessione alla rete e riprova.", "Ok");
						Device.BeginInvokeOnMainThread (() => {
							Application.Current.MainPage = new NavigationPage (new ConnectionErrorPage ());
						});
					}
				});
			});
		}

		protected override void OnDisappearing ()
		{
			base.OnDisappearing ();
			MessagingCenter.Unsubscribe<WebSocketWrapper> (this, "connectionGranted");
			MessagingCenter.Unsubscribe<WebSocketWrapper> (this, "connectionNotGranted");
			MessagingCenter.Unsubscribe<WebSocketWrapper> (this, "ConnectionFailed");
		}

		private void Login ()
		{
			// Setup and Init precede the credentials and Open; the submit button stays disabled
			// until ResetForm turns it back on.
			string appId = SimpleStorage.EditGroup ("NorreNexStorage").Get ("appId");
			WebSocketWrapper.Instance.Setup (appId);
			WebSocketWrapper.Instance.Init ();
			WebSocketWrapper.Instance.Username = username.Text;
			WebSocketWrapper.Instance.Password = password.Text;
			WebSocketWrapper.Instance.Open ();
			LoginStatus.Connecting = true;
			submit.IsEnabled = false;
		}

		private void MakeLoginForm ()
		{
			LoginStatus.Connecting = false;
			Title = "Login";

			username = new Entry { Placeholder = "Login" };
			UsernameValidationBehavior.SetAttachBehavior (username, true);

			password = new Entry { Placeholder = "Password", IsPassword = true };
			PasswordValidationBehavior.SetAttachBehavior (password, true);

			submit = new Button { Text = "Accedi" };
			submit.Clicked += (sender, args) => {
				Login ();
			};

			// Completing the username moves to the password, and completing the password logs in,
			// like the button.
			username.Completed += (s, e) => {
				password.Focus ();
			};
			password.Completed += (s, e) => {
				Login ();
			};
		}

		/// <summary>
		/// Clears both fields and re-enables submit; error adds the failed-login alert.
		/// </summary>
		private void ResetForm (bool error)
		{
			Device.BeginInvokeOnMainThread (() => {
				username.Text = "";
				password.Text = "";
				submit.IsEnabled = true;
				if (error)
					DisplayAlert ("Login non riuscito", "Username o password errati: verifica e riprova.", "Ok");
			});
		}
	}
}
