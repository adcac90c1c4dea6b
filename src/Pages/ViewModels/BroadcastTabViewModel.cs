using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using NorreNex.WebSockets;

namespace NorreNex.Pages.ViewModels
{
    /// <summary>
    /// This class is the ViewModel behind the Broadcast List Page.
    /// </summary>
    public class BroadcastTabViewModel : BaseViewModel
    {
        private Command loadItemsCommand;

        /// <summary>
        /// It contain all the information about the active broadcast channel of the user.
        /// </summary>
        private ObservableCollection<Broadcast> _broadcastList = new ObservableCollection<Broadcast>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public BroadcastTabViewModel()
        {

        }

        /// <summary>
        /// This property make accesibile the BroadcastList.
        /// </summary>
        /// <value>
        /// It contain all the information of every broadcast list.
        /// </value>
        public ObservableCollection<Broadcast> BroadcastList
        {
            get { return _broadcastList; }
            set
            {
                _broadcastList = value;
                OnPropertyChanged("BroadcastList");
            }
        }

        /// <summary>
        /// Command that will call a function to load the list.
        /// </summary>
        public Command LoadItemsCommand
        {
            get { return loadItemsCommand ?? (loadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand())); }
        }

        /// <summary>
        /// This function required data from the list storage and load the BroadcastList.
        /// </summary>
        private async Task ExecuteLoadItemsCommand()
        {
            try
            {
                // The list is cleared and refilled in place rather than replaced, because the page
                // holds this exact collection instance as its ItemsSource.
                BroadcastList.Clear();
                foreach (Broadcast broadcast in ListStorage.Instance.Broadcasts)
                {
                    BroadcastList.Add(broadcast);
                }
            }
            catch (Exception ex)
            {
                await new ContentPage().DisplayAlert("Errore", "Unable to load broadcast list.", "OK");
            }
        }
    }
}
