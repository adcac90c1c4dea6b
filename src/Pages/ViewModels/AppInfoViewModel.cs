using Xamarin.Forms;
using System.Net.Http;
using NorreNex.Pages.Models;
using Newtonsoft.Json;
using NorreNex.Interfaces;

namespace NorreNex.Pages.ViewModels
{
    /// <summary>
    /// This class is the ViewModel behind the AppInfoPage.
    /// </summary>
    public class AppInfoViewModel : BaseViewModel
    {
        public const string VersionTextPropertyName = "VersionText";
        private string _versionText;


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="navigation">Navigation stack.</param>
        public AppInfoViewModel(INavigation navigation)
        {
            Title = "Informazioni sull'app";
            // The version text comes from the platform's IAppVersion implementation, which must be
            // registered with DependencyService or Get returns null and this line throws.
            VersionText = "Versione: " + DependencyService.Get<IAppVersion>().GetVersion();
        }

        /// <summary>
        /// VersionText property.
        /// </summary>
        public string VersionText
        {
            get => _versionText;
            set => SetProperty(ref _versionText, value, VersionTextPropertyName);
        }

    }
}
