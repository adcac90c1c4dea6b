using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using NorreNex.Pages.Models;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Linq;
using NorreNex.WebSockets;

namespace NorreNex.Pages.ViewModels
{
    /// <summary>
    /// This class is the ViewModel behind the BroadcastCreationPage.
    /// </summary>
    public class BroadcastCreationViewModel : BaseViewModel
    {
        private Command loadItemsCommand;

        /// <summary>
        /// It contain all the information about friends with switch to select
        /// one or more to add to the new broadcast list.
        /// </summary>
        public ObservableCollection<FriendSwitch> _friendsSwitch = new ObservableCollection<FriendSwitch>();

        /// <summary>
        /// This contain the ids of the selected friends.
        /// </summary>
        private List<string> _friendsSelected = new List<string>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public BroadcastCreationViewModel()
        {
            Title = "Nuova lista di distribuzione";
        }

        /// <summary>
        /// The selected ids are kept apart from the switch rows, so a reload can restore each
        /// switch's state from them.
        /// </summary>
        public List<string> FriendsSelected
        {
            get { return _friendsSelected; }
            set
            {
                _friendsSelected = value;
            }
        }

        /// <summary>
        /// This property make accesibile the Friends.
        /// </summary>
        /// <value>
        /// It contain all the information of every friend.
        /// </value>
        public ObservableCollection<FriendSwitch> Friends
        {
            get { return _friendsSwitch; }
            set
            {
                _friendsSwitch = value;
                OnPropertyChanged("Friends");
            }
        }

        /// <summary>
        /// Command that will call a function to load the list.
        /// </summary>
        public Command LoadItemsCommand
        {
            get { return loadItemsCommand ?? (loadItemsCommand = new Command( async () => await ExecuteLoadItemsCommand())); }
        }

        /// <summary>
        /// This function required data from the list storage and load the FriendsSwitch.
        /// </summary>
        private async Task ExecuteLoadItemsCommand()
        {
            try
            {
                // The rows are rebuilt from ListStorage on each load; the old FriendSwitch objects
                // are dropped together with their handlers.
                Friends.Clear(); 
                // With nothing selected every switch starts off; otherwise a switch starts on when
                // its UserId is already in FriendsSelected.
                if (FriendsSelected.Count == 0)
                {
                    foreach (Friend friend in ListStorage.Instance.Friends)
                    {
                        Friends.Add(new FriendSwitch(friend.Name, false, friend.UserId));
                    }
                }
                else
                {
                    foreach (Friend friend in ListStorage.Instance.Friends)
                    {
                        Friends.Add(new FriendSwitch(friend.Name, FriendsSelected.Contains(friend.UserId), friend.UserId));
                    }
                }
                
                // Handlers are attached only after every row is created with its initial state, so
                // setting that state does not add ids a second time.
                foreach (FriendSwitch friend in Friends)
                {
                    friend.OnToggled += ToggleSelection;
                }
            }
            catch (Exception ex)
            {
                await new ContentPage().DisplayAlert("Errore", "Unable to load friends.", "OK");
            }
        }

        /// <summary>
        /// Toggle the selection for ech FriendSwitch
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleSelection(object sender, EventArgs e)
        {
            var friendSwitch = sender as FriendSwitch;
            // An id is added when its switch turns on and removed when it turns off; Remove on an
            // absent id does nothing, and a repeated "on" event would add a duplicate id.
            if (friendSwitch.IsSelected)
            {
                _friendsSelected.Add(friendSwitch.UserId);
            }
            else
            {
                _friendsSelected.Remove(friendSwitch.UserId);
            }
        }
    }

}
