// Stand-in for Android's android.app.AlertDialog and its Builder: Show makes the dialog the one on screen
// (AlertDialog.Current) for the device to read; a button click runs its handler and dismisses it.
using System;
using Android.Content;

namespace Android.App
{
    public class AlertDialog
    {
        const int ButtonPositive = -1;

        EventHandler<DialogClickEventArgs> positiveHandler;

        AlertDialog()
        {
        }

        /// <summary>The dialog on screen, null when none.</summary>
        public static AlertDialog Current { get; private set; }

        /// <summary>Raised when a dialog is shown or dismissed.</summary>
        public static event Action Changed;

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string PositiveText { get; private set; }

        public void Show()
        {
            Current = this;
            Changed?.Invoke();
        }

        public void Dismiss()
        {
            if (Current != this)
                return;
            Current = null;
            Changed?.Invoke();
        }

        /// <summary>The user's tap on the positive button.</summary>
        public void ClickPositive()
        {
            positiveHandler?.Invoke(this, new DialogClickEventArgs(ButtonPositive));
            Dismiss();
        }

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.PositiveText = text;
                dialog.positiveHandler = handler;
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }
}
