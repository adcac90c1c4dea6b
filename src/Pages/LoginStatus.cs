using System.ComponentModel;

namespace NorreNex.Pages
{
	/// <summary>
	/// State of the login form. Connecting drives the page's activity indicator while the
	/// credentials are being checked.
	/// </summary>
	public class LoginStatus : INotifyPropertyChanged
	{
		private bool _connecting;

		public event PropertyChangedEventHandler PropertyChanged;

		public bool Connecting {
			get { return _connecting; }
			set {
				_connecting = value;
				PropertyChanged?.Invoke (this, new PropertyChangedEventArgs ("Connecting"));
			}
		}
	}
}
