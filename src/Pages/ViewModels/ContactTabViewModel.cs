/*
 * Fills an observable friends list from ListStorage when LoadItemsCommand runs, clearing and
 * refilling the same collection so bound views receive change notifications.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using NorreNex.WebSockets;
using Xamarin.Forms;

namespace NorreNex.Pages.ViewModels {
    public class ContactTabViewModel : BaseViewModel
    {
        private Command loadItemsCommand;

        private ObservableCollection<Friend> _friendsList = new ObservableCollection<Friend>();
        public ObservableCollection<Friend> FriendsList
        {
            get { return _friendsList; }
            // Replacing the collection raises PropertyChanged, whereas the load command only
            // changes its contents.
            set
            {
                _friendsList = value;
                OnPropertyChanged(nameof(FriendsList));
            }
        }
        public Command LoadItemsCommand
        {
            get { return loadItemsCommand ?? (loadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand())); }
        }

        private async Task ExecuteLoadItemsCommand()
        {
            try
            {
                // If reading the stored friends throws partway through, the items added so far
                // stay in the list and an alert is shown through a newly created ContentPage.
                FriendsList.Clear();
                foreach (var friend in ListStorage.Instance.Friends)
                {
                    FriendsList.Add(friend);
                }
            }
            catch (Exception)
            {
                var dummyPage = new ContentPage();
                await dummyPage.DisplayAlert("Errore", "Unable to load friends list.", "OK");
                return;
            }
        }
    }
}
