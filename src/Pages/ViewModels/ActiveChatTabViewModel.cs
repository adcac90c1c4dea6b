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
    /// This class is the ViewModel behind the Active Chats List Page.
    /// </summary>
    public class ActiveChatTabViewModel : BaseViewModel
    {
        /// <summary>
        /// It contain all the information about the active chats of the user.
        /// </summary>
        private List<Friend> _activeFriendsListToKeep = new List<Friend>();
        /// <summary>
        /// The working list is sorted and copied into this bound collection, and this instance is
        /// what the page shows.
        /// </summary>
        private ObservableCollection<Friend> _activeFriendsList = new ObservableCollection<Friend>();

        private Command loadItemsCommand;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ActiveChatTabViewModel()
        {
        }

        /// <summary>
        /// This property make accesibile the ActiveFriendsList.
        /// </summary>
        /// <value>
        /// It contain all the information of every friend.
        /// </value>
        public ObservableCollection<Friend> ActiveFriendsList
        {
            get { return _activeFriendsList; }
            set
            {
                _activeFriendsList = value;
                OnPropertyChanged("ActiveFriendsList");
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
        /// This function required data from the list storage and load the ActiveFriendsList.
        /// </summary>
        private async Task ExecuteLoadItemsCommand()
        {
            try
            {
                // The plain list is cleared before each load so that storage entries are not added
                // twice across reloads.
                _activeFriendsListToKeep.Clear();

                foreach (Friend friend in ListStorage.Instance.ActiveFriends)
                {
                    _activeFriendsListToKeep.Add(friend);
                }

                // The bound collection is cleared before sorting, so the view is briefly empty
                // until the refill below.
                ActiveFriendsList.Clear();
                // Newest conversation first: a friend whose last message is at 10:05 is placed
                // above one at 09:30.
                _activeFriendsListToKeep = _activeFriendsListToKeep.OrderByDescending(x => x.LastMessageDateTime).ToList();

                foreach (Friend friend in _activeFriendsListToKeep)
                {
                    ActiveFriendsList.Add(friend);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading storage or sorting ends here with an alert, and the
                // list may be left partly filled.
                await new ContentPage().DisplayAlert("Errore", "Unable to load active friends list.", "OK");
            }
        }
    }
}
