/*
 * Builds a one-row chat input from a text entry and a send button, and turns what the user typed
 * into one or more Message objects sent through MessagingCenter under "messageSent". The button's
 * Clicked event and the entry's Completed event run the same path. PerformSendMessage trims the
 * text, drops empty input and passes the rest to SendMessage. SendMessage stamps the time, splits
 * over-long text and clears the entry.
 */
using NorreNex.utils;
using Xamarin.Forms;

namespace NorreNex.Chat
{
    public class InputBox : StackLayout
    {
        /// <summary>
        /// Longest text put in a single Message; a trimmed text of exactly 1024 characters still
        /// goes out whole.
        /// </summary>
        private const int MAX_LENGTH = 1024;
        Entry _txtInput;
        Button _btnSend;
        /// <summary>
        /// Blocks a second send from starting while the synchronous send is still running, for
        /// instance from a handler of the message; it is false again before the event handler
        /// returns.
        /// </summary>
        bool sending;

        public InputBox()
        {
            // Column widths of 80* and 20* give the entry four fifths of the row and the button
            // one fifth.
            var inputBox = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) }
                }
            };
            _txtInput = new Entry() { Keyboard = Keyboard.Chat };
            _btnSend = new Button() { Text = "Invia" };
            _btnSend.Clicked += (sender, args) =>
            {
                if (!sending) {
                    sending = true;
                    PerformSendMessage();
                    sending = false;
                }
            
            };
            _txtInput.Completed += (s,e) => {
                if (!sending) {
                    sending = true;
                    PerformSendMessage();
                    sending = false;
                }
            };

            inputBox.Children.Add(_txtInput, 0, 0);
            inputBox.Children.Add(_btnSend, 1, 0);
            this.Children.Add(inputBox);
            
        }

        private void PerformSendMessage()
        {
            var messageToSend = ProcessMessageToSend();
            if (messageToSend != "")
            {
                this.SendMessage(messageToSend);
            }
        }
        /// <summary>
        /// Returns an empty string for null or empty text, otherwise the trimmed text;
        /// whitespace-only input such as "   " also trims to "", so nothing is sent and the entry
        /// keeps its text.
        /// </summary>
        private string ProcessMessageToSend()
        {
            var messageToSend = "";
            if (_txtInput.Text != null && _txtInput.Text != "")
            {
                
                messageToSend = _txtInput.Text.Trim();
            }
            return messageToSend;
        }

        private void SendMessage(string messageToSend)
        {
            System.DateTime startDate = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            // Time is whole seconds since the Unix epoch in UTC; the cast truncates, so 90.9
            // elapsed seconds become 90.
            long timeDifference = (long)((System.DateTime.UtcNow - startDate).TotalSeconds);
            
            // Longer text goes out as several Messages, one for each piece returned by SplitEvery,
            // all with the same Time; the entry is cleared only after every piece has been sent.
            if (messageToSend.Length > MAX_LENGTH) {
                foreach (var part in StringUtils.SplitEvery(messageToSend, MAX_LENGTH)) {
                    MessagingCenter.Send<InputBox, Message>(this, "messageSent", new Message { Text = part, Time = timeDifference, MessageId = "", AuthorName = "Io", IsMine = true });
                    
                }
                _txtInput.Text = "";
            } else {
                MessagingCenter.Send<InputBox, Message>(this, "messageSent", new Message { Text = messageToSend, Time = timeDifference, MessageId = "", AuthorName = "Io", IsMine = true });
                _txtInput.Text = "";
            }
        }
    }
}
