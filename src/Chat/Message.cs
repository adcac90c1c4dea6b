/*
 * Holds one chat message as a bindable model. Five values map to JSON keys: msg, recvid, status,
 * msgid and time. The author name and the IsMine and Self flags have no JSON key and are set by
 * the app. Every setter stores its value and then raises PropertyChanged with the property's name,
 * so bound views refresh. DateHour stores nothing and is computed from Time on each read.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace NorreNex.Chat
{
    public class Message : INotifyPropertyChanged
    {
        private long _time;

        private string _text;
        private string _recvid;
        private int _status;
        private string _messageId;

        private string _authorName;
        private bool _isMine;
        private bool _self;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property; the null-conditional call does nothing
        /// while no listener is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [JsonProperty("msg")]

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                // The string passed must match the property name exactly, or views bound to Text
                // will not refresh; the same holds for every setter below.
                OnPropertyChanged("Text");
            }
        }
        [JsonProperty("recvid")]

        public string Recvid
        {
            get
            {
                return _recvid;
            }
            set
            {
                _recvid = value;
                OnPropertyChanged("Recvid");
            }
        }
        [JsonProperty("status")]

        public int Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        [JsonProperty("msgid")]
        public string MessageId
        {
            get
            {
                return _messageId;
            }
            set
            {
                _messageId = value;
                OnPropertyChanged("MessageId");
            }
        }
        /// <summary>
        /// Whole seconds since the Unix epoch, as DateHour reads it.
        /// </summary>
        [JsonProperty("time")]
        public long Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                OnPropertyChanged("Time");
            }
        }

        public string DateHour
        {
            get
            {
                // Starts from the Unix epoch in UTC, so the offset added next is measured from the
                // correct instant before any zone shift.
                System.DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
                // Time is in seconds, so it is scaled to milliseconds and then shifted to the
                // device's local zone; for example, Time 90 gives 1970-01-01 00:01:30 UTC before
                // conversion.
                dtDateTime = dtDateTime.AddMilliseconds(_time * 1000).ToLocalTime();
                // Day-month-year with a 24-hour clock and no seconds, so Time 90 shows as
                // 01-01-1970 00:01 on a UTC device.
                return dtDateTime.ToString("dd-MM-yyyy HH:mm");
            }
        }

        public string AuthorName
        {
            get { return _authorName; }
            set { _authorName = value; OnPropertyChanged("AuthorName"); }
        }
        public bool IsMine
        {
            get { return _isMine; }
            set { _isMine = value; OnPropertyChanged("IsMine"); }
        }
        public bool Self
        {
            get { return _self; }
            set { _self = value; OnPropertyChanged("Self"); }
        }
    }
}
