/*
 * Keeps the friend and broadcast lists as observable collections for the UI and persists them as
 * JSON files through a platform IObjectStorage service. A single instance, created on first access
 * to Instance, loads both files; ActiveFriends is the subset of friends whose LastMessage is not
 * empty. Each change to the collections is queued to the main thread with
 * Device.BeginInvokeOnMainThread, so callers return before the change is applied. Only
 * SaveFriendsList and SaveBroadcastList write to disk; the other update methods change memory
 * only.
 */
using Newtonsoft.Json;
using NorreNex.Storage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorreNex.WebSockets.Messages;
using Xamarin.Forms;

namespace NorreNex.WebSockets
{
    class ListStorage
    {
        private const string FILE_FRIENDSLIST_PATH = "friendsList.obj";
        private const string FILE_BROADCASTLIST_PATH = "broadcastsList.obj";

        private static ListStorage listStorage;

        /// <summary>
        /// Null when the loaded JSON yields no collection, and stays null until SaveFriendsList
        /// creates it; Friends then returns null, which is why the lookups below use ?.
        /// </summary>
        private ObservableCollection<Friend> _friends;
        /// <summary>
        /// Always created in the constructor, so it is never null; after a load or save it holds
        /// the same Friend objects as _friends.
        /// </summary>
        private ObservableCollection<Friend> _activeFriend;
        /// <summary>
        /// Can be null in the same way until SaveBroadcastList creates it; the three broadcast edit
        /// methods below expect it to exist.
        /// </summary>
        private ObservableCollection<Broadcast> _broadcasts;

        public static ListStorage Instance
        {
            get
            {
                if (listStorage == null)
                {
                    listStorage = new ListStorage();
                }
                return listStorage;
            }
        }

        public ListStorage()
        {
            var friendsListSerialized = DependencyService.Get<IObjectStorage>().LoadObject(FILE_FRIENDSLIST_PATH);
            _friends = JsonConvert.DeserializeObject<ObservableCollection<Friend>>(friendsListSerialized);
            _activeFriend = new ObservableCollection<Friend>();

            if (_friends != null)
            {
                // Only "" is excluded, so a friend whose LastMessage is null still counts as
                // active.
                foreach (var friend in _friends.Where(friend => friend.LastMessage != ""))
                {
                    _activeFriend.Add(friend);
                }
            }            

            var broadcastsSerialized = DependencyService.Get<IObjectStorage>().LoadObject(FILE_BROADCASTLIST_PATH);
            _broadcasts = JsonConvert.DeserializeObject<ObservableCollection<Broadcast>>(broadcastsSerialized);
        }

        public void SaveFriendsList(Friend[] friends)
        {
            // The array goes to disk at once on the calling thread, while the in-memory
            // collections are refilled later, on the main thread.
            DependencyService.Get<IObjectStorage>().SaveObject(FILE_FRIENDSLIST_PATH, friends);

            if (_friends == null)
            {
                _friends = new ObservableCollection<Friend>();
            }

            // The refill replaces what an earlier queued refill added, so the newest list is the
            // one shown.
            Device.BeginInvokeOnMainThread(() =>
            {
                _friends.Clear();
                _activeFriend.Clear();
                foreach (var friend in friends)
                {
                    _friends.Add(friend);
                    if (friend.LastMessage != "")
                    {
                        _activeFriend.Add(friend);
                    }
                }
            });         
        }

        public void SaveBroadcastList(Broadcast[] broadcasts)
        {
            DependencyService.Get<IObjectStorage>().SaveObject(FILE_BROADCASTLIST_PATH, broadcasts);

            if (_broadcasts == null)
            {
                _broadcasts = new ObservableCollection<Broadcast>();
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                _broadcasts.Clear();
                foreach (var broadcast in broadcasts)
                {
                    _broadcasts.Add(broadcast);
                }
            });

        }

        public void UpdateContact(UpdateContactMessage updateContactMessage)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // SingleOrDefault throws if two friends share a UserId; when none matches it
                // returns null and that update is skipped.
                var friend = _friends?.SingleOrDefault(f => f.UserId == updateContactMessage.UserId);
                if (friend != null)
                {
                    friend.Online = updateContactMessage.Online;
                }

                // The active entry may be a separate copy made by UpdateLastMessage, so it is
                // updated on its own.
                var activeFriend = _activeFriend.SingleOrDefault(f => f.UserId == updateContactMessage.UserId);
                if (activeFriend != null)
                {
                    activeFriend.Online = updateContactMessage.Online;
                }
            });            
        }

        public void DeleteChat(string userId)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var friend = _friends?.SingleOrDefault(f => f.UserId == userId);
                if (friend != null)
                {
                    // An empty LastMessage is the same test that keeps a friend out of the active
                    // list when it is rebuilt.
                    friend.LastMessage = "";
                    friend.LastMessageDateTime = 0;
                }
                // Remove given the null from SingleOrDefault just returns false, so deleting an
                // unknown chat leaves the active list unchanged.
                _activeFriend.Remove(_activeFriend.SingleOrDefault(f => f.UserId == userId));
            });
        }

        public void UpdateLastMessage(String text, String userId)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Seconds since the Unix epoch, cast to int to fit LastMessageDateTime; the same
                // value is stamped on both entries.
                int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

                // Only a friend already in _friends can gain an active entry; a message for an
                // unknown userId changes nothing.
                var friend = _friends?.SingleOrDefault(f => f.UserId == userId);
                if (friend != null)
                {
                    friend.LastMessage = text;
                    friend.LastMessageDateTime = now;
                    var activeFriend = _activeFriend.SingleOrDefault(f => f.UserId == userId);
                    if (activeFriend != null)
                    {
                        activeFriend.LastMessage = text;
                        activeFriend.LastMessageDateTime = now;
                    }
                    else
                    {
                        // A new Friend is built instead of adding the existing one, so from here
                        // on the two lists hold different objects for this user and both must be
                        // updated.
                        activeFriend = new Friend()
                        {
                            LastMessage = text,
                            LastMessageDateTime = now,
                            Name = friend.Name,
                            Nick = friend.Nick,
                            Online = friend.Online,
                            Phone = friend.Phone,
                            UserId = friend.UserId
                        };
                        _activeFriend.Add(activeFriend);
                    }
                }
            }); 
        }

        public void AddBroadcastList(int listId, string listName, string usersList)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Lists added this way start with Time 0.
                var broadcast = new Broadcast
                {
                    Id = listId,
                    Name = listName,
                    UsersList = usersList,
                    Time = 0
                };
                Broadcasts.Add(broadcast);
            });
        }

        public void DeleteBroadcastList(int listId)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Single throws inside the main-thread callback when no list, or more than one,
                // has this Id.
                var broadcast = Broadcasts.Single(b => b.Id == listId);
                Broadcasts.Remove(broadcast);
            });
        }

        public void EditBroadcastList(int idList, string usersList)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Uses the same Single lookup, so an unknown idList throws in the same way.
                Broadcasts.Single(b => b.Id == idList).UsersList = usersList;
            });
        }

        public ObservableCollection<Friend> Friends
        {
            get
            {
                return _friends;
            }            
        }

        public ObservableCollection<Friend> ActiveFriends
        {
            get
            {
                return _activeFriend;
            }
        }

        public ObservableCollection<Broadcast> Broadcasts
        {
            get
            {
                return _broadcasts;
            }
        }
    }

    /// <summary>
    /// The JsonProperty names give the lower-case keys read when the broadcasts file is
    /// deserialized.
    /// </summary>
    public class Broadcast
    {

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("usersList")]
        public string UsersList { get; set; }

        [JsonProperty("time")]
        public int Time { get; set; }
    }
}
