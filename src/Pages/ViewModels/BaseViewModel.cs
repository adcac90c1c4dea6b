using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NorreNex.utils;
using Xamarin.Forms;

namespace NorreNex.Pages.ViewModels
{
    /// <summary>
    /// Base of every view model: change notification, the page title, the busy flag and the
    /// navigation stack of the page that owns it.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        private string _title = string.Empty;
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value, nameof(Title));
        }

        /// <summary>
        /// Pages bind their IsBusy to this, so the busy indicator follows the running command.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value, nameof(IsBusy));
        }

        /// <summary>
        /// Set by the view models whose commands push or pop pages.
        /// </summary>
        public INavigation Navigation { get; set; }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it really changes.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Shows the error text in an alert over the current main page.
        /// </summary>
        protected async void DisplayErrorAlert(string text)
        {
            await Application.Current.MainPage.DisplayAlert(Strings.PayAttention, text, Strings.Ok);
        }
    }
}
