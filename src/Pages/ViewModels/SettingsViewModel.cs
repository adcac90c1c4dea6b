using System.Threading.Tasks;
using NorreNex.User;
using NorreNex.WebSockets;
using Xamarin.Forms;

namespace NorreNex.Pages.ViewModels
{
    /// <summary>
    /// Il modulo delle impostazioni visualizzato dall'utente.
    /// </summary>
	public class SettingsViewModel : BaseViewModel
    {
        #region Constants

        /// <summary>  
        /// Testo di errore visualizzato dall'utente se non ci riesce a recuperare il modulo sulla privacy.
        /// </summary>
        private const string showPrivacyErrorText = "Errore nell'apertura del modulo di privacy.";

        /// <summary>  
        /// Titolo della pagina del modulo di privacy.
        /// </summary>
        private const string privacyPageTitle = "Privacy";

        #endregion

        #region Fields

        /// <summary>  
        /// Campo relativo alla 'Property' Active.
        /// </summary>
        private bool _active;

        /// <summary>  
        /// Nome della 'Property' Active.
        /// </summary> 
        public const string ActivePropertyName = "Active";

        /// <summary>
        /// Each command is created on first access and reused after that.
        /// </summary>
        private Command _logoutCommand;
        private Command _openAppInfoCommand;
        private Command _showPrivacyCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Il costruttore.
        /// </summary>
        /// <param name="navigation">Le informazioni relative alla navigazione avvenuta tra le pagine dell'applicazione.</param>
		public SettingsViewModel(INavigation navigation)
        {
            // The logout, app info and privacy commands push and pop pages through this.
            Navigation = navigation;

            Title = "Impostazioni";
        }

        #endregion

        #region Properties

        /// <summary>  
        /// Indica se il programma si trova o meno in uno stato attivo.
        /// </summary>
        /// <value>
        /// Lo stato del programma.
        /// </value> 
        public bool Active
        {
            get
            {
                return _active;
            }

            set
            {
                _active = value;

                OnPropertyChanged(ActivePropertyName);
            }
        }

        public Command LogoutCommand
        {
            get
            {
                return _logoutCommand ?? (_logoutCommand = new Command(async () => { await ExecuteLogoutCommand(); }));
            }
        }

        /// <summary>
        /// Asks for confirmation first. Answering No leaves the user, the lists and the connection
        /// untouched.
        /// </summary>
        public async Task ExecuteLogoutCommand()
        {
            var answer = await Application.Current.MainPage.DisplayAlert("Attenzione", "Vuoi disconnettere l'account?", "Si", "No");
            if(answer)
            {
                // Resets the user
                SUser.ResetUser();
                // Changes to the login page
				Application.Current.MainPage = new NavigationPage(new LoginPage());
                // Resets the list storage
                ListStorage.Instance.SaveBroadcastList(new Broadcast[]{});
				// Saving empty arrays overwrites the stored broadcast and friend lists, so the
				// next account does not start with the previous account's contacts.
				ListStorage.Instance.SaveFriendsList(new Friend[]{});
                WebSocketWrapper.Instance.Close();

                // MainPage has already been replaced, so this pops the navigation stack held since
                // construction, not the new login page's stack.
                await Navigation.PopToRootAsync();
            }
        }

        public Command OpenAppInfoCommand
        {
            get
            {
                return _openAppInfoCommand ?? (_openAppInfoCommand = new Command(async () => { await ExecuteOpenAppInfoCommand(); }));
            }
        }

        public async Task ExecuteOpenAppInfoCommand()
        {
            // IsBusy drops a second request, such as a double tap, while a page push is still in
            // progress.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            await Navigation.PushAsync(new AppInfoPage());

            IsBusy = false;
        }

        public Command ShowPrivacyCommand
        {
            get
            {
                return _showPrivacyCommand ?? (_showPrivacyCommand = new Command(async () => { await ExecuteShowPrivacyCommand(); }));
            }
        }

        private async Task ExecuteShowPrivacyCommand()
        {
            if (IsBusy)
            {
                return;
            }

            // Any failure opening the page shows an error alert. The finally block clears IsBusy
            // in both cases, so the command works again.
            try
            {
                IsBusy = true;

                await Navigation.PushAsync(new WebViewPage(privacyPageTitle, "http://www.privacy-site.example/privacy.html"));
            }
            catch (System.Exception)
            {
                DisplayErrorAlert(showPrivacyErrorText);
            }
            finally
            {
			    IsBusy = false;
            }
        }

        #endregion
    }
}
