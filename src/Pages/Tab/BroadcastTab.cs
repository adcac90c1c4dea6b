using Xamarin.Forms;
using NorreNex.WebSockets;
using NorreNex.Pages.ViewModels;
using NorreNex.CustomRenderers;

namespace NorreNex.Pages.Tab
{
	/// <summary>
	/// This class represent the broadcast list page.
	/// </summary>
	public class BroadcastTab : BasePage
	{
		/// <summary>
		/// The Model and ViewModel behind this page.
		/// </summary>
		private BroadcastTabViewModel ViewModel => (BindingContext as BroadcastTabViewModel);

		/// <summary>
		/// This constructor will setting up the visual elements.
		/// </summary>
		public BroadcastTab()
		{
			// The view model is set first because the list below reads ViewModel.BroadcastList,
			// and ViewModel is null until BindingContext holds a BroadcastTabViewModel.
			BindingContext = new BroadcastTabViewModel();

			Title = "Liste di distribuzione";
			Icon = "broadcast.png";

			var addButton = new ToolbarItem
			{
				Command = new Command(MakeNewBroadcast),
				Order = ToolbarItemOrder.Primary,
				Icon = "plus.png"
			};

			ToolbarItems.Add(addButton);

			var listView = new NativeBroadcastListView
			{
				ItemsSource = ViewModel.BroadcastList,
				ItemTemplate = new DataTemplate(() =>
				{
					var cell = new NativeBroadcastCell();
					cell.SetBinding(NativeBroadcastCell.NameProperty, "Name");
					return cell;
				})
			};
			listView.ItemSelected += (sender, e) =>
			{
				// A null selection is skipped so that clearing the selection raises no navigation.
				if (e.SelectedItem == null)
				{
					return;
				}
				var broadcast = (Broadcast)e.SelectedItem;
				Navigation.PushAsync(new BroadcastChatPage(broadcast));
			};

			// Build the page.
			Content = new StackLayout
			{
				Children = {
					listView
				}
			};
		}

		/// <summary>
		/// Redirect to new broadcast list creation page.
		/// </summary>
		private void MakeNewBroadcast()
		{
			Navigation.PushAsync(new BroadcastCreationPage());
		}

		/// <summary>
		/// Handle the appearing of the page. 
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The list is reloaded from ListStorage every time the page appears, so lists created
			// on the creation page show up on return.
			ViewModel.LoadItemsCommand.Execute(null);
		}

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
			if (e.SelectedItem == null)
			{
				return;
			}
			var broadcast = (Broadcast)e.SelectedItem;
			Navigation.PushAsync(new BroadcastChatPage(broadcast));
		}
	}
}
