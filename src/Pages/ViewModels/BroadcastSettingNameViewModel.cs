using System;
using Xamarin.Forms;
using System.Net.Http;
using NorreNex.Pages.Models;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NorreNex.Pages.ViewModels
{
    /// <summary>
    /// This class is the ViewModel behind the BroadcastSettingNamePage.
    /// </summary>
    public class BroadcastSettingNameViewModel : BaseViewModel
    {
        /// <summary>
        /// This contain all users selected to add to the broadcast.
        /// </summary>
        private List<string> _friendsSelected = new List<string>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public BroadcastSettingNameViewModel()
        {
            Title = "Nuova lista di distribuzione";
        }

        public List<string> FriendsSelected
        {
            get { return _friendsSelected; }
            set
            {
                _friendsSelected = value;
            }
        }

        /// <summary>
        /// This property contain the name chosen for the new broadcast.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This property contain a string version of the userId added to the new broadcast.
        /// </summary>
        public string UsersList { get; set; }

        /// <summary>
        /// This function convert the list of users selected in a string to send to the API.
        /// </summary>
        public void MakeUsersList()
        {
            try
            {
                // A failure here shows an alert and leaves UsersList at its previous value, which
                // may still be null.
                UsersList = MakeUsersListString(FriendsSelected);
            }
            catch (Exception ex)
            {
                new ContentPage().DisplayAlert("Errore", "Error.", "OK");
            }
        }

        /// <summary>
        /// This function convert the list of users selected in a string to send to the API
        /// adding the ';' between one user and the other.
        /// </summary>
        /// <param name="friends">The list of friends the user has selected</param>
        private string MakeUsersListString(List<string> friends)
        {
            // The ids are joined with ';' and no trailing separator: ["a","b","c"] gives "a;b;c",
            // a single id gives "a", and an empty list gives "".
            string result = "";
            for(int i = 0; i < friends.Count; i++)
            {
                result += friends[i];
                if(i != friends.Count - 1)
                {
                    result += ";";
                }
            }

            return result;
        }
    }

}
