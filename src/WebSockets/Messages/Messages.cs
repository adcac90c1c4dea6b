using Newtonsoft.Json;
using NorreNex.Chat;
using System;

namespace NorreNex.WebSockets.Messages
{
    /// <summary>
    /// Message used to dispatch all the message coming from the server
    /// </summary>
    public class MessageDispatcher
    {
        /// <summary>
        /// Only "res" and "code" are mapped. Newtonsoft skips unmapped keys, so the same JSON can
        /// also be read into a specific message class.
        /// </summary>
        [JsonProperty(PropertyName = "res")]
        public MessageResult Res { get; set; }

        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
    }


    /// <summary>
    /// Registration response received via websockets
    /// </summary>
    public class RegistrationMessage
    {
        [JsonProperty(PropertyName = "authid")]
        public string AuthId { get; set; }
    }

    /// <summary>
    /// Synchronization message
    /// </summary>
    public class SynchronizationMessage
    {
        [JsonProperty(PropertyName = "friendsList")]
        public Friend[] FriendsList { get; set; }
    }

    /// <summary>
    /// Messaggio per la ricezione di un messaggio
    /// </summary>
    public class MessagesListMessage
    {
        /// <summary>
        /// Same "messages" key and shape as BroadcastMessagesListMessage; the type the caller picks
        /// is the only difference.
        /// </summary>
        [JsonProperty(PropertyName = "messages")]
        public Message[] MessageList { get; set; }
    }


    /// <summary>
    /// Messaggio ricezione di un messaggio da parte di un utente con cui si sta chattando
    /// </summary>
    public class NewIncomingMessage
    {
        [JsonProperty(PropertyName = "msg")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "msgid")]
        public string MessageId { get; set; }

        [JsonProperty(PropertyName = "sendid")]
        public string SendId { get; set; }

        [JsonProperty(PropertyName = "time")]
        public long Time { get; set; }        
    }

    /// <summary>
    /// Aggiornamento delle spunte
    /// </summary>
    public class UpdateStatusMessage
    {
        [JsonProperty(PropertyName = "time")]
        public long Time { get; set; }

        [JsonProperty(PropertyName = "msgid")]
        public string MessageId { get; set; }

        /// <summary>
        /// Plain integer; the values it takes are decided by the sender.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public Int32 Status { get; set; }
    }

    /// <summary>
    ///  Aggiornamento di un contatto non da parte dell'utente
    /// </summary>
    public class UpdateContactMessage
    {
        [JsonProperty(PropertyName = "userid")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "nick")]
        public string Nick { get; set; }

        [JsonProperty(PropertyName = "online")]
        public Boolean Online { get; set; }
    }

    /// <summary>
    /// Risposta di conferma dell'id lista broadcast
    /// </summary>
    public class NewBroadcastMessage
    {
        [JsonProperty(PropertyName = "blid")]
        public Int32 ListId { get; set; }
    }

    //Sincronizzazione della lista di broadcast
    class BroadcastSyncMessage
    {
        /// <summary>
        /// No access modifier makes this class internal, but Newtonsoft can still deserialize it.
        /// </summary>
        [JsonProperty(PropertyName = "broadcastList")]
        public Broadcast[] BroadcastsList { get; set; }
    }

    /// <summary>
    /// Messaggio per ricezione broadcast messaggi
    /// </summary>
    public class BroadcastMessagesListMessage
    {
        [JsonProperty(PropertyName = "messages")]
        public Message[] MessageList { get; set; }
    }

    public class HandleServiceMessage
    {
        /// <summary>
        /// If "mode" is missing, Mode keeps its default of 0.
        /// </summary>
        [JsonProperty(PropertyName = "mode")]
        public int Mode { get; set; }
    }
}
