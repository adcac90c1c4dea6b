/*
 * Lets the user pick friends for a new broadcast list and hands the selection to the naming page.
 * The view model supplies the friend list and tracks which ones are selected. The toolbar button
 * moves on only when at least one friend is selected. Notification handlers are subscribed in
 * OnAppearing and removed in OnDisappearing.
 */
using System;
using System.Linq;
using NorreNex.Droid.LocalNotifications;
using NorreNex.LocalNotifications;
using NorreNex.Pages.Elements;
using NorreNex.WebSockets;
using NorreNex.WebSockets.Messages;
using Xamarin.Forms;

namespace NorreNex.Pages
{
    public class BroadcastCreationPage : BasePage
    {
        ViewModels.BroadcastCreationViewModel ViewModel => BindingContext as ViewModels.BroadcastCreationViewModel;

        public BroadcastCreationPage()
        {
            ToolbarItem finishButton = new ToolbarItem
            {
                Text = "Avanti",
                Command = new Command(CreateNewBroadcast)
            };
            ToolbarItems.Add(finishButton);

            BindingContext = new ViewModels.BroadcastCreationViewModel();
            // Read only after the BindingContext is set, since ViewModel resolves through it.
            Title = ViewModel.Title;

            var friendList = new ListView
            {
                ItemsSource = ViewModel.Friends,
                ItemTemplate = new DataTemplate(typeof(CustomSwitchCell))
            };
            // Each cell's text is bound to the friend's Name.
            friendList.ItemTemplate.SetBinding(SwitchCell.TextProperty, "Name");

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Label
                    {
                        Text = "Seleziona i candidati da aggiungere alla lista di distribuzione",
                        HorizontalTextAlignment = TextAlignment.Center,
                    },
                    friendList
                    }
            };
        }

        void CreateNewBroadcast()
        {
            // With nothing selected, the user is warned and stays on this page.
            if (ViewModel.FriendsSelected.Count > 0)
                Navigation.PushAsync(new BroadcastSettingNamePage(ViewModel.FriendsSelected));
            else DisplayAlert("Attenzione", "Seleziona almeno un candidato", "OK");
        }

        protected override void OnAppearing()
        {
            // A notification is shown only when the sender matches a stored friend.
            MessagingCenter.Subscribe<WebSocketWrapper, NewIncomingMessage>(this, "NewIncomingMessage", (sender, arg) =>
            {

                Friend friend = ListStorage.Instance.Friends.SingleOrDefault(f => f.UserId == arg.SendId);
                if (friend != null)
                    CrossLocalNotifications.Current.Show(friend.Name, arg.Text, friend);
            });
            MessagingCenter.Subscribe<GroupNotificationBroadcastReceiver>(this, "LocalGroupNotification", (sender) =>
            {
                Navigation.PopAsync();

            });
            MessagingCenter.Subscribe<NotificationBroadcastReceiver, Friend>(this, "LocalNotification", async (sender, arg) =>
            {
                // The top page is removed first, so the friend chat takes its place in the stack.
                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 1]);
                await Navigation.PushAsync(new FriendChatPage(arg));
            });
            base.OnAppearing();
            // Friends load only while the list is empty, so returning from the naming page keeps
            // the current selection.
            if (ViewModel != null && ViewModel.Friends.Count == 0)
                ViewModel.LoadItemsCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            // Mirrors the subscriptions made in OnAppearing, so none of them act while this page
            // is hidden.
            MessagingCenter.Unsubscribe<WebSocketWrapper, NewIncomingMessage>(this, "NewIncomingMessage");
            MessagingCenter.Unsubscribe<GroupNotificationBroadcastReceiver>(this, "LocalGroupNotification");
            MessagingCenter.Unsubscribe<NotificationBroadcastReceiver, Friend>(this, "LocalNotification");
            base.OnDisappearing();
        }
    }
}
