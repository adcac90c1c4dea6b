/*
 * Opens a URL through Xamarin.Forms. If that throws, for example because the string is not a valid
 * absolute URI, it shows the exception text in a native alert instead of letting the error
 * propagate.
 */
using System;
using Android.App;
using Android.Content;
using Plugin.CurrentActivity;
using NorreNex.Interfaces;
using NorreNex.Droid.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(SInvokeBrowserImplementation))]


namespace NorreNex.Droid.Interfaces
{
    public class SInvokeBrowserImplementation : IInvokeBrowser
    {
        private const string titleApp = "NorreNex";
        private const string closeButtonText = "Chiudi";

        public void InvokeBrowser(string url)
        {
            try
            {
                // Constructing the Uri inside the try means malformed input also ends up in the
                // dialog path.
                Device.OpenUri(new Uri(url));

            }
            catch (Exception exc)
            {
                // The current activity is cast to MainActivity, so this path needs a foreground
                // activity of that type to host the dialog.
                var builder = new AlertDialog.Builder((MainActivity)CrossCurrentActivity.Current.Activity);

                // The empty handler only gives the dialog a button; tapping it dismisses the
                // dialog.
                builder.SetPositiveButton(closeButtonText, (sender, args) =>
                    {
                    })
                        .SetMessage(exc.ToString())
                        .SetTitle(titleApp)
                        .Show();
            }
        }
    }
}
