using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using NorreNex.Pages.Models;
using System.Collections.ObjectModel;
using System.Linq;
using NorreNex.WebSockets.Messages;
using NorreNex.WebSockets;

namespace NorreNex.Pages.ViewModels
{
    /// <summary>
    /// This class is the ViewModel behind the Chat.
    /// </summary>
    public class ChatViewModel : BaseViewModel
    {
        private Command insertItemCommand;
        private Command addItemCommand;
        private Command updateItemCommand;


        /// <summary>
        /// Constructor.
        /// </summary>
        public ChatViewModel()
        {
        }

        /// <summary>
        /// It contain all the information about the messages.
        /// </summary>
        public ObservableCollection<Chat.Message> _messages = new ObservableCollection<Chat.Message>();

        /// <summary>
        /// This property make accesibile the Messages.
        /// </summary>
        /// <value>
        /// It contain all the information of every messages.
        /// </value>
        public ObservableCollection<Chat.Message> Messages
        {
            get { return _messages; }
            set
            {
                _messages = value;
                OnPropertyChanged("Messages");
            }
        }

        /// <summary>
        /// Command that will call a function to insert a new message.
        /// </summary>
        public Command InsertItemCommand
        {
            get { return insertItemCommand ?? (insertItemCommand = new Command<Chat.Message>(async (Chat.Message message) => await ExecuteInsertItemCommand(message))); }
        }
        /// <summary>
        /// This function required data from the APIs and add the received message on top of the old messages
        /// on the messages list.
        /// </summary>
        /// <param name="message">The message received</param>
        private async Task ExecuteInsertItemCommand(Chat.Message message)
        {
            try
            {
                // The change is posted to the main thread, so an exception thrown inside it is not
                // caught by this try block; the catch only covers the posting itself.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Index 0 puts the message before all the others, for prepending older
                    // history, while AddItemCommand appends at the end.
                    Messages.Insert(0, message);
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await new ContentPage().DisplayAlert("Errore", "Unable to load messages.", "OK");
                });

            }
        }

        /// <summary>
        /// Command that will call a function to add a new message.
        /// </summary>
        public Command AddItemCommand
        {
            get { return addItemCommand ?? (addItemCommand = new Command<Chat.Message>(async (Chat.Message message) => await ExecuteAddItemCommand(message))); }
        }
        /// <summary>
        /// This function required data from the APIs and add the received message at the end of the old 
        /// messages on the messages list.
        /// </summary>
        /// <param name="message">The message received</param>
        private async Task ExecuteAddItemCommand(Chat.Message message)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Messages.Add(message);
                });
            }
            catch (Exception ex)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await new ContentPage().DisplayAlert("Errore", "Unable to load messages.", "OK");
                });
            }
        }

        /// <summary>
        /// Command that will call a function to update the status of a message.
        /// </summary>
        public Command UpdateItemCommand
        {
            get { return updateItemCommand ?? (updateItemCommand = new Command<UpdateStatusMessage>(async (UpdateStatusMessage message) => await ExecuteUpdateItemCommand(message))); }
        }
        /// <summary>
        /// This function required data from the APIs and update the status of a message.
        /// </summary>
        /// <param name="message">The status message received</param>
        private async Task ExecuteUpdateItemCommand(UpdateStatusMessage message)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A message with an empty MessageId is treated as sent locally but not yet
                    // confirmed; a status update whose id no message has yet goes to the first such
                    // message and gives it the server id, so updates are expected in the same order
                    // the messages were sent.
                    Chat.Message msg = Messages.Any(m => m.MessageId == message.MessageId) ? null : Messages.FirstOrDefault(m => m.MessageId == "");
                    if (msg != null)
                    {
                        msg.MessageId = message.MessageId;
                        msg.Status = message.Status;
                        msg.Time = message.Time;
                    }
                    else
                    {
                        // Otherwise the update is matched by id and only changes status and time; an
                        // update for an unknown id is ignored.
                        msg = Messages.FirstOrDefault(m => m.MessageId == message.MessageId);
                        if (msg != null)
                        {
                            msg.Status = message.Status;
                            msg.Time = message.Time;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }
    }
}
