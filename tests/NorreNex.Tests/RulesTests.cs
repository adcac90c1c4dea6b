/*
 * Exercises ListStorage, two view models, the input box, the two native list adapters and the
 * WebSocket wrapper inside the test process. Most actions run through app.Run on the shared app
 * thread, and assertions are made afterwards on the test thread. ListStorage tests build friends
 * with F and compare them as id arrays through Ids. The wrapper test feeds replies through
 * FakeConnection and inspects the frames sent back. Several tests touch shared state:
 * ListStorage.Instance, the friends file, static MessagingCenter subscriptions and the TZ
 * variable.
 */
using System.Collections.ObjectModel;
using Android.App;
using Android.Graphics;
using Android.Widget;
using NorreNex.Chat;
using NorreNex.CustomRenderers;
using NorreNex.Droid;
using NorreNex.Droid.CustomRenderers;
using NorreNex.Pages.ViewModels;
using NorreNex.WebSockets;
using NorreNex.WebSockets.Messages;
using Xamarin.Forms;
using Xunit;
using Color = Android.Graphics.Color;

namespace NorreNex.Tests
{
    /// <summary>The rules and error paths the jobs rest on, run in-process on the app's main thread.</summary>
    [Collection("Rules")]
    public class RulesTests
    {
        /// <summary>
        /// xUnit injects this through the "Rules" collection, so every test here uses the same app
        /// thread instance, and tests in the collection do not run in parallel.
        /// </summary>
        readonly AppThread app;

        public RulesTests(AppThread app)
        {
            this.app = app;
        }

        /// <summary>
        /// Derives name and nick from the id; for example, F("3", "ehi") gives UserId "3", Name
        /// "N3", Nick "3". An empty last message makes a friend that is not active, as the first
        /// test shows.
        /// </summary>
        static Friend F(string id, string last) => new Friend { UserId = id, Name = "N" + id, Nick = id, LastMessage = last };

        static string[] Ids(IEnumerable<Friend> friends) => friends.Select(f => f.UserId).ToArray();

        /// <summary>
        /// Builds a ListStorage on the app thread and saves the friends as its first
        /// synchronisation; later changes to the returned instance also go through app.Run.
        /// </summary>
        ListStorage Storage(params Friend[] friends)
        {
            ListStorage storage = null;
            app.Run(() => { storage = new ListStorage(); storage.SaveFriendsList(friends); });
            return storage;
        }

        [Fact]
        public void ListStorage_ActiveFriendsAreThoseWithALastMessage_OnSaveAndOnLoad()
        {
            // Friend "2" has an empty last message, so it belongs in Friends but not in
            // ActiveFriends.
            var saved = Storage(F("1", "ciao"), F("2", ""), F("3", "ehi"));
            ListStorage loaded = null;
            // A second instance built afterwards loads what the first one saved, so the loop
            // checks the same two rules on a fresh load.
            app.Run(() => loaded = new ListStorage());
            foreach (var storage in new[] { saved, loaded })
            {
                Assert.Equal(new[] { "1", "2", "3" }, Ids(storage.Friends));
                Assert.Equal(new[] { "1", "3" }, Ids(storage.ActiveFriends));
            }

            // A new synchronisation replaces both lists.
            app.Run(() => saved.SaveFriendsList(new[] { F("2", "ok") }));
            // After saving only F("2", "ok"), both lists hold just "2": friends "1" and "3" are
            // dropped rather than merged.
            Assert.Equal(new[] { "2" }, Ids(saved.Friends));
            Assert.Equal(new[] { "2" }, Ids(saved.ActiveFriends));
        }

        [Fact]
        public void ListStorage_LastMessageContactAndDeleteChatReachBothLists()
        {
            var storage = Storage(F("1", "ciao"), F("2", ""), F("3", ""));
            app.Run(() =>
            {
                storage.UpdateLastMessage("primo", "2");   // not active yet: a new active entry
                storage.UpdateLastMessage("secondo", "2"); // active: updated, not added again
                storage.UpdateLastMessage("perso", "9");   // not a friend: ignored
                storage.UpdateContact(new UpdateContactMessage { UserId = "2", Online = true });
            });
            // "2" joins the active list once, after "1", and "9" appears in neither list.
            Assert.Equal(new[] { "1", "2" }, Ids(storage.ActiveFriends));
            var friend = storage.Friends.Single(f => f.UserId == "2");
            var active = storage.ActiveFriends.Single(f => f.UserId == "2");
            Assert.Equal(("secondo", true), (friend.LastMessage, friend.Online));
            Assert.Equal(("secondo", true, "N2"), (active.LastMessage, active.Online, active.Name));
            // Only checked as positive, since the time UpdateLastMessage stamps depends on the
            // clock.
            Assert.True(active.LastMessageDateTime > 0);

            // "3" never had an active entry.
            app.Run(() => { storage.DeleteChat("2"); storage.DeleteChat("3"); });
            Assert.Equal(new[] { "1", "2", "3" }, Ids(storage.Friends));
            Assert.Equal(new[] { "1" }, Ids(storage.ActiveFriends));
            // friend is the object fetched before DeleteChat, so its cleared text and zero time
            // show that DeleteChat resets that object in place while keeping it in Friends.
            Assert.Equal(("", 0), (friend.LastMessage, friend.LastMessageDateTime));
        }

        [Fact]
        public void ListStorage_UpdatesBeforeTheFirstSynchronisationAreIgnored()
        {
            // Removing the friends file leaves the new instance with no synchronised list to work
            // on.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "friendsList.obj"));
            app.Run(() =>
            {
                // No assertion follows: the test passes as long as none of these three calls
                // throws on storage that has never synchronised.
                var storage = new ListStorage();
                storage.UpdateContact(new UpdateContactMessage { UserId = "2", Online = true });
                storage.UpdateLastMessage("ciao", "2");
                storage.DeleteChat("2");
            });
        }

        [Fact]
        public void ListStorage_BroadcastListsAreAddedEditedAndDeleted()
        {
            ListStorage storage = null;
            app.Run(() =>
            {
                storage = new ListStorage();
                storage.SaveBroadcastList(new[] { new Broadcast { Id = 1, Name = "Uno", UsersList = "1", Time = 5 } });
            });
            // Adding id 2 appends it after list 1. EditBroadcastList then swaps list 1's members
            // from "1" to "1;3" and keeps its name.
            app.Run(() => { storage.AddBroadcastList(2, "Due", "1;2"); storage.EditBroadcastList(1, "1;3"); });
            Assert.Equal(new[] { (1, "Uno", "1;3"), (2, "Due", "1;2") }, storage.Broadcasts.Select(b => (b.Id, b.Name, b.UsersList)));

            app.Run(() => storage.DeleteBroadcastList(1));
            // Deleting list 1 leaves exactly one list, and it is list 2.
            Assert.Equal(2, Assert.Single(storage.Broadcasts).Id);
        }

        [Fact]
        public void ChatViewModel_StatusGoesToTheFirstPendingMessageElseById()
        {
            // The view model is built on the test thread; only the changes to its messages and the
            // command calls run inside app.Run.
            var vm = new ChatViewModel();
            // sent already carries server id "7" with status 1. first and second are still pending
            // with an empty id, the way InputBox leaves messages it sends.
            Message sent = new Message { MessageId = "7", Status = 1 }, first = new Message { MessageId = "" }, second = new Message { MessageId = "" };
            // Wraps each id, status and time in an UpdateStatusMessage and passes it to the
            // command.
            void Update(string id, int status, long time) =>
                vm.UpdateItemCommand.Execute(new UpdateStatusMessage { MessageId = id, Status = status, Time = time });

            app.Run(() =>
            {
                foreach (var m in new[] { sent, first, second })
                    vm.Messages.Add(m);
                // No message has id "8", so the update fills the first pending message with its
                // id, status and time, and second stays pending.
                Update("8", 1, 100);
            });
            Assert.Equal(("8", 1, 100L), (first.MessageId, first.Status, first.Time));
            Assert.Equal("", second.MessageId);

            // "7" is confirmed already: its update is not taken by the pending one.
            app.Run(() => { Update("7", 3, 102); Update("9", 1, 101); Update("99", 2, 103); });
            // Traced: "7" matches by id and takes status 3 at 102. "9" fills the last pending
            // message. "99" matches nothing and changes no message, so the ids read 7, 8, 9.
            Assert.Equal(new[] { ("7", 3, 102L), ("8", 1, 100L), ("9", 1, 101L) }, vm.Messages.Select(m => (m.MessageId, m.Status, m.Time)));
        }

        [Fact]
        public void BroadcastCreation_SelectionFollowsTheSwitchesAndSurvivesAReload()
        {
            var vm = new BroadcastCreationViewModel();
            Pages.Models.FriendSwitch Row(string id) => vm.Friends.Single(f => f.UserId == id);
            // Seeds the shared ListStorage.Instance with three friends, none active, for
            // LoadItemsCommand to load.
            app.Run(() => ListStorage.Instance.SaveFriendsList(new[] { F("1", ""), F("2", ""), F("3", "") }));

            app.Run(() => vm.LoadItemsCommand.Execute(null));
            Assert.Equal(new[] { false, false, false }, vm.Friends.Select(f => f.IsSelected));
            app.Run(() =>
            {
                Row("1").IsSelected = true;
                Row("3").IsSelected = true;
                Row("3").IsSelected = true; // the same value: no second id
                Row("1").IsSelected = false;
            });
            // Setting "1" and then clearing it removes its id, and the repeated true on "3" adds
            // nothing, so only "3" is left.
            Assert.Equal(new[] { "3" }, vm.FriendsSelected);

            // The reload builds the rows from the kept selection, so "3" returns switched on and
            // its id is not added twice.
            app.Run(() => vm.LoadItemsCommand.Execute(null));
            Assert.Equal(new[] { false, false, true }, vm.Friends.Select(f => f.IsSelected));
            Assert.Equal(new[] { "3" }, vm.FriendsSelected);
            // Clearing the reloaded row empties the selection, so the new rows are still tied to
            // it.
            app.Run(() => Row("3").IsSelected = false);
            Assert.Empty(vm.FriendsSelected);
        }

        [Fact]
        public void InputBox_LongTextGoesIn1024CharacterPartsAndBlankTextNotAtAll()
        {
            var sent = new List<Message>();
            var subscriber = new object();
            Entry entry = null;
            Button button = null;
            // A phone in Italy: the time sent is still UTC seconds since 1970.
            var zone = Environment.GetEnvironmentVariable("TZ");
            // TZ is set and TimeZoneInfo's cache cleared so that local time runs an hour or two
            // ahead of UTC during the send; both are restored right after.
            Environment.SetEnvironmentVariable("TZ", "Europe/Rome");
            TimeZoneInfo.ClearCachedData();
            app.Run(() =>
            {
                var box = new InputBox();
                // Reaches the entry and the button by position: the box's first child is a grid
                // holding the entry first and the button second.
                var grid = (Grid)box.Children[0];
                entry = (Entry)grid.Children[0];
                button = (Button)grid.Children[1];
                // With the box as the source filter, only this box's "messageSent" messages are
                // collected.
                MessagingCenter.Subscribe<InputBox, Message>(subscriber, "messageSent", (s, m) => sent.Add(m), box);
                // 1025 characters give two messages in order: the first 1024 characters, then the
                // trailing "b".
                entry.Text = new string('a', 1024) + "b";
                button.SendClicked();
            });
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            Assert.Equal(new[] { new string('a', 1024), "b" }, sent.Select(m => m.Text));
            Assert.All(sent, m => Assert.Equal(("", true), (m.MessageId, m.IsMine)));
            // A time taken from the Rome clock would be 3600 or 7200 seconds off, far outside this
            // 2-second window.
            Assert.All(sent, m => Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - m.Time, 0, 2));
            Assert.Equal("", entry.Text);

            // Spaces around are trimmed before the length is checked.
            sent.Clear();
            // The untrimmed text is 1027 characters but trims to 1024, so it goes out as one
            // message. The entry's Completed sends the same way the button does.
            app.Run(() => { entry.Text = "  " + new string('d', 1024) + " "; entry.SendCompleted(); });
            Assert.Equal(new[] { new string('d', 1024) }, sent.Select(m => m.Text));

            sent.Clear();
            // Text that is only spaces sends nothing and is left in the entry as typed.
            app.Run(() => { entry.Text = "   "; button.SendClicked(); });
            Assert.Empty(sent);
            Assert.Equal("   ", entry.Text);
            // MessagingCenter is static, so without this the handler would still be subscribed in
            // later tests.
            MessagingCenter.Unsubscribe<InputBox, Message>(subscriber, "messageSent");
        }

        /// <summary>
        /// FindViewById returns null when the row has no view with that id, which the
        /// foreign-message check below relies on.
        /// </summary>
        static TextView Tv(Android.Views.View row, int id) => row.FindViewById<TextView>(id);

        [Fact]
        public void ChatAdapter_TicksColourAndItalicsOnlyOnOwnMessages()
        {
            // Three of the user's own messages at status 0, 2 and 3, and one from someone else;
            // Self is set on the last two.
            var items = new ObservableCollection<Message>
            {
                new Message { IsMine = true, Status = 0 },
                new Message { IsMine = true, Status = 2 },
                new Message { IsMine = true, Status = 3, Self = true },
                new Message { AuthorName = "Anna", Status = 3, Self = true },
            };
            Android.Views.View[] rows = null;
            app.Run(() =>
            {
                var adapter = new NativeDroidChatListRenderer.NativeDroidChatListViewAdapter(new Activity(), new NativeChatListView { ItemsSource = items });
                // Passing no convertView makes the adapter build a new row for each item.
                rows = items.Select((m, i) => adapter.GetView(i, null, null)).ToArray();
            });
            int grey = new Color(168, 168, 168).ToArgb(), cyan = new Color(0, 255, 238).ToArgb();
            var ticks = rows.Take(3).Select(r => Tv(r, Resource.Id.LiveStatus));
            // Status 0 shows one tick, while 2 and 3 show two; only status 3 turns cyan.
            Assert.Equal(new[] { "✔", "✔✔", "✔✔" }, ticks.Select(t => t.Text));
            Assert.Equal(new[] { grey, grey, cyan }, ticks.Select(t => t.TextColor.ToArgb()));
            // Only the third row is italic, the user's own message with Self set; the foreign
            // message with Self set stays normal.
            Assert.Equal(new[] { TypefaceStyle.Normal, TypefaceStyle.Normal, TypefaceStyle.Italic, TypefaceStyle.Normal },
                rows.Select(r => Tv(r, Resource.Id.TextMessages).TypefaceStyle));
            // A foreign message's row has no status view at all and shows the author's name
            // followed by a colon.
            Assert.Null(Tv(rows[3], Resource.Id.LiveStatus));
            Assert.Equal("Anna:", Tv(rows[3], Resource.Id.NameText).Text);
        }

        [Fact]
        public void FriendAdapter_BoldWhenTheLastMessageDiffersFromTheOneSeen()
        {
            var friend = F("bold-1", "ciao");
            NativeDroidFriendListViewAdapter adapter = null;
            app.Run(() => adapter = new NativeDroidFriendListViewAdapter(new Activity(),
                new NativeFriendListView { ItemsSource = new ObservableCollection<Friend> { friend } }));
            // Builds row 0 anew on each call and reports the styles of its two text views, for
            // example "Bold/Bold".
            string Style()
            {
                string style = null;
                app.Run(() =>
                {
                    var row = adapter.GetView(0, null, null);
                    style = Tv(row, Resource.Id.Text).TypefaceStyle + "/" + Tv(row, Resource.Id.Text1).TypefaceStyle;
                });
                return style;
            }

            Assert.Equal("Normal/Normal", Style()); // first sight
            Assert.Equal("Normal/Normal", Style()); // the message seen
            // The new text no longer matches the message already seen, so the row turns bold.
            friend.LastMessage = "nuovo";
            Assert.Equal("Bold/Bold", Style());
            Assert.Equal("Bold/Bold", Style()); // showing it does not mark it seen
        }

        /// <summary>
        /// An IWebSocketConnection that always reports itself open, stores every frame sent in
        /// Sent, and passes any JSON given to Receive to the OnMessage handlers. Its other events
        /// keep no handlers, so they never fire.
        /// </summary>
        sealed class FakeConnection : IWebSocketConnection
        {
            public readonly List<string> Sent = new List<string>();
            public bool IsOpen => true;
            public void Open(string url, string protocol = null) { }
            public void Close() { }
            public void Send(string message) => Sent.Add(message);
            public void Dispose() { }
            public void Receive(string json) => OnMessage(json);
            public event Action<string> OnMessage;
            public event Action OnOpened { add { } remove { } }
            public event Action OnClosed { add { } remove { } }
            public event Action<IWebSocketConnection> OnDispose { add { } remove { } }
            public event Action<string> OnError { add { } remove { } }
            public event Action<string> OnLog { add { } remove { } }
        }

        [Fact]
        public void Wrapper_RepliesWithRes2RefuseTheConnectionAndBringNoMessages()
        {
            var connection = new FakeConnection();
            var heard = new List<string>();
            var subscriber = new object();
            var names = new[] { "connectionNotGranted", "connectionGranted" };
            app.Run(() =>
            {
                // The factory is replaced before the wrapper is built, so the wrapper's connection
                // is this fake one.
                WebSocketFactory.Factory = () => connection;
                var wrapper = new WebSocketWrapper();
                wrapper.Init();
                foreach (var name in names)
                    MessagingCenter.Subscribe<WebSocketWrapper>(subscriber, name, w => heard.Add(name), wrapper);
                MessagingCenter.Subscribe<WebSocketWrapper, Message[]>(subscriber, "MessageListReceived", (w, m) => heard.Add("MessageListReceived"), wrapper);
                // Five replies with res 2 must yield four connectionNotGranted notices and no
                // frame sent back.
                foreach (var code in new[] { "REG_R", "SYNC_R", "GETBRO_R", "SUB_R", "GETMEX_R" })
                    connection.Receive("{\"code\":\"" + code + "\",\"res\":2}");
            });
            Assert.Equal(Enumerable.Repeat("connectionNotGranted", 4), heard);
            Assert.Empty(connection.Sent);

            heard.Clear();
            app.Run(() =>
            {
                // With res 1, SUB_R grants the connection, and GETMEX_R with an empty messages
                // array still announces a message list.
                connection.Receive("{\"code\":\"SUB_R\",\"res\":1}");
                connection.Receive("{\"code\":\"GETMEX_R\",\"res\":1,\"messages\":[]}");
            });
            Assert.Equal(new[] { "connectionGranted", "MessageListReceived" }, heard);

            // The lists synced, the push token Firebase gave the manager goes with the subscription.
            app.Run(() => connection.Receive("{\"code\":\"GETBRO_R\",\"res\":1,\"broadcastList\":[]}"));
            var token = NorreNex.FirebasePushNotification.CrossFirebasePushNotification.Current.Token;
            Assert.False(string.IsNullOrEmpty(token));
            // Single proves that, of every reply fed in, only the successful GETBRO_R made the
            // wrapper send a frame, and that frame is SUB_C.
            Assert.Contains($"\"code\":\"SUB_C\"", connection.Sent.Single());
            Assert.Contains($"\"nRegistrationId\":\"{token}\"", connection.Sent.Single());
            foreach (var name in names)
                MessagingCenter.Unsubscribe<WebSocketWrapper>(subscriber, name);
            MessagingCenter.Unsubscribe<WebSocketWrapper, Message[]>(subscriber, "MessageListReceived");
        }
    }
}
