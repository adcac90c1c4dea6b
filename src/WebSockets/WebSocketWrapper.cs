/*
 * Single shared client for the chat server's WebSocket protocol. It opens one connection, runs the
 * login handshake, turns each incoming JSON message into storage updates and MessagingCenter
 * notifications, and sends outgoing commands. Setup stores the app id, and Init must run before
 * any other call because it creates the connection and attaches the handlers. Open or OpenFromRoot
 * then connects, and the open handler sends REG_C. Each success reply triggers the next request:
 * REG_R to SYNC_C, SYNC_R to GETBRO_C, GETBRO_R to SUB_C. SUB_R then reports connectionGranted or
 * connectionNotGranted.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebSocket4Net;
using Xamarin.Forms;
using NorreNex.WebSockets.Messages;
using NorreNex.Version;

namespace NorreNex.WebSockets
{
    class WebSocketWrapper
    {
        /// <summary>
        /// Backing field for Instance, created on first access and never reassigned afterwards.
        /// </summary>
        private static WebSocketWrapper webSocketWrapper;
        /// <summary>
        /// Replaced by each Init call. IsOpen and every send method use it, so Init must have run
        /// first.
        /// </summary>
        private IWebSocketConnection connection;

        /// <summary>
        /// Opened is set by the open handler; Failed is set by the error handler or the 20-second
        /// timeout. The wait loops in Open and OpenFromRoot poll these flags to know when to stop.
        /// </summary>
        private bool Failed, Echo, Opened;
        /// <summary>
        /// Read once when the type is first used. The environment variable, when set, overrides the
        /// built-in host.
        /// </summary>
        private static readonly string WEBSOCKET_HOST = Environment.GetEnvironmentVariable("NORRENEX_WEBSOCKET_HOST") ?? "ws://chat.example:657";
        /// <summary>
        /// Session token taken from a successful REG_R and included in every later command.
        /// </summary>
        private string authid;
        /// <summary>
        /// Stored by Setup and sent only in the SUB_C subscription request.
        /// </summary>
        private string appid;

        public static WebSocketWrapper Instance
        {
            get
            {
                if (webSocketWrapper == null)
                {
                    webSocketWrapper = new WebSocketWrapper();
                }

                return webSocketWrapper;
            }
        }

        /// <summary>
        /// Credentials sent in REG_C as soon as the connection opens, so they must be set before
        /// Open or OpenFromRoot.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }

        public bool IsOpen
        {
            get
            {
                return connection.IsOpen;
            }
        }

        /// <summary>
        /// True while Open or OpenFromRoot waits for an outcome. BasePage reads it so it does not
        /// start a second attempt.
        /// </summary>
        public bool Connecting { get; set; }

        /// <summary>
        /// Setup the wrapper
        /// </summary>
        public void Setup(string appId)
        {
            NorreNex.Droid.WebSockets.WebSocketClient.Link();
            appid = appId;
        }

        
        public void Init()
        {
            //Get the instance of the websocket connection and assign event handlers; the previous one is
            //disposed, or it goes on handing its messages to this wrapper too
            connection?.Dispose();
            connection = WebSocketFactory.Create();
            connection.OnLog += Connection_OnLog;
            connection.OnError += Connection_OnError;
            connection.OnMessage += Connection_OnMessage;
            connection.OnOpened += Connection_OnOpened;
            connection.OnClosed += Connection_OnClose;

            // Clears the flags so the next wait responds to this connection's events, not to an
            // Opened or Failed left from an earlier one.
            Echo = Failed = Opened = false;
        }

        /// <summary>
        /// Attempts to open a connection with the channel
        /// </summary>
        public async void Open()
        {
            // Stays true for the whole wait, up to about 20 seconds, and is cleared on both
            // outcomes.
            Connecting = true;

            // Open the connection
            connection.Open(WEBSOCKET_HOST);

            //Wait until it connects, fails or times out. Send a message on connect
            Timeout();
            // Polls every 10 ms. The loop ends when Connection_OnOpened sets Opened, or when
            // Connection_OnError or the 20 000 ms Timeout sets Failed. For example, a socket that
            // opens after 300 ms leaves the loop within about 10 ms of that.
            while (!Opened && !Failed)
                await Task.Delay(10);

            // Tests Opened rather than Failed, so if both flags are set the attempt still counts
            // as opened.
            if (!Opened)
            {
                connection.Close();
                // Open reports ConnectionFailed. OpenFromRoot reports NotAbleToReconnect instead,
                // and BasePage handles that one.
                MessagingCenter.Send<WebSocketWrapper>(this, "ConnectionFailed");
            }

            Connecting = false;
        }

        /// <summary>
        /// Close the connection
        /// </summary>
        public void Close()
        {
            connection.Close();
        }

        //La connessione con l'host si è aperta
        private void Connection_OnOpened()
        {
            // Setting Opened ends the wait loop. The REG_C sent next starts the handshake, which
            // continues in Connection_OnMessage.
            Opened = true;
            connection.Send(
                SerializeObject(new
                {
                    code = "REG_C",
                    appid = 4,
                    user = this.Username,
                    passwd = this.Password
                }));
        }

        //Timeout dell'apertura della connessione
        private async void Timeout()
        {
            // Runs detached from the wait loop and sets Failed 20 seconds after each start,
            // whatever happened. The loops treat this as failure only when Opened is still false.
            await Task.Delay(20000);

            Failed = true;
        }

        //Gestisce la ricezione dei messaggi dal server
        private void Connection_OnMessage(string obj)
        {
            // Each message is parsed twice: first into MessageDispatcher to read code and res,
            // then, inside each case, into the type for that code. Codes with no case fall through
            // the switch and are ignored.
            MessageDispatcher ret = JsonConvert.DeserializeObject<MessageDispatcher>(obj);

            switch (ret.Code)
            {
                // On success the authid is kept and sync is requested. Any other result sends
                // connectionNotGranted, and the handshake stops.
                case "REG_R":
                    if (ret.Res == MessageResult.Success)
                    {
                        RegistrationMessage message = JsonConvert.DeserializeObject<RegistrationMessage>(obj);
                        this.authid = message.AuthId;
                        //Continuo il discorso facendo una richiesta di sincronizzazione

                        connection.Send(
                        SerializeObject(new
                        {
                            code = "SYNC_C",
                            authid = this.authid
                        }));
                    }
                    else
                    {
                        MessagingCenter.Send<WebSocketWrapper>(this, "connectionNotGranted");
                    }

                    break;

                case "SYNC_R":
                    if (ret.Res == MessageResult.Success)
                    {
                        SynchronizationMessage syncmessage = JsonConvert.DeserializeObject<SynchronizationMessage>(obj);

                        // Friends are saved before GETBRO_C goes out, so storage holds them before
                        // the broadcast lists arrive.
                        ListStorage.Instance.SaveFriendsList(syncmessage.FriendsList);
                        //Continuo la sincronizzazione facendo la richiesta della lista broadcast
                        connection.Send(
                        SerializeObject(new
                        {
                            code = "GETBRO_C",
                            authid = this.authid                           
                        }));
                    }
                    else
                    {
                        // errore nella connessione
                        MessagingCenter.Send<WebSocketWrapper>(this, "connectionNotGranted");
                    }

                    break;

                case "GETBRO_R":
                    if (ret.Res == MessageResult.Success)
                    {
                        BroadcastSyncMessage bsmessage = JsonConvert.DeserializeObject<BroadcastSyncMessage>(obj);

                        //salvo broadcast list
                        ListStorage.Instance.SaveBroadcastList(bsmessage.BroadcastsList);

                        // Maps RuntimePlatform to the os field. iOS and Android get their own
                        // values, and any other platform string falls back to WindowsPhone. The
                        // SUB_C request that follows combines the push token, the app id from
                        // Setup, this value and the app version.
                        var platform = Device.RuntimePlatform;
                        MobileOS device;
                        switch (platform)
                        {
                            case "iOS":
                                device = MobileOS.iOSMessenger;
                                break;
                            case "Android":
                                device = MobileOS.AndroidMessenger;
                                break;
                            default:
                                device = MobileOS.WindowsPhone;
                                break;
                        }
                        // Continuo sottoscrivendo il servizio push
                        connection.Send(
                            SerializeObject(new
                            {
                                code = "SUB_C",
                                authid = this.authid,
                                nRegistrationId = FirebasePushNotification.CrossFirebasePushNotification.Current.Token,   // ---- chiave ottenuta con la push notification.       
                                appId = this.appid,
                                os = device,
                                version = CrossVersion.Current.Version
                            }));
                    }
                    else
                    {
                        // errore nella connessione
                        MessagingCenter.Send<WebSocketWrapper>(this, "connectionNotGranted");
                    }

                    break;

                case "SUB_R":
                    if (ret.Res == MessageResult.Success)
                    {
                        // connectionGranted is sent only here, after all four handshake replies
                        // have succeeded.
                        MessagingCenter.Send<WebSocketWrapper>(this, "connectionGranted");
                    }
                    else
                    {
                        MessagingCenter.Send<WebSocketWrapper>(this, "connectionNotGranted");
                    }
                    break;

                // GETMEX_R and GETM_R carry the same MessagesListMessage shape and differ only in
                // the notification name. This lets listeners tell a fresh load from a load of
                // older messages. A failed result sends nothing.
                case "GETMEX_R":
                    if (ret.Res == MessageResult.Success)
                    {
                        MessagesListMessage msgListmessage = JsonConvert.DeserializeObject<MessagesListMessage>(obj);
                        MessagingCenter.Send<WebSocketWrapper, NorreNex.Chat.Message[]>(this, "MessageListReceived", msgListmessage.MessageList);
                    }
                        
                    break;

                case "GETM_R":
                    if (ret.Res == MessageResult.Success)
                    {
                        MessagesListMessage msgListmessage = JsonConvert.DeserializeObject<MessagesListMessage>(obj);
                        MessagingCenter.Send<WebSocketWrapper, NorreNex.Chat.Message[]>(this, "MessageListLessRecentReceived", msgListmessage.MessageList);
                    }

                    break;

                // Status update for a message this client sent, forwarded unchanged to listeners.
                case "SMSG_R":
                    if (ret.Res == MessageResult.Success)
                    {
                        UpdateStatusMessage usmessage = JsonConvert.DeserializeObject<UpdateStatusMessage>(obj);
                        MessagingCenter.Send<WebSocketWrapper, UpdateStatusMessage>(this, "UpdateStatusMessage", usmessage);
                    }

                    break;

                // Incoming chat message, handled without a res check. The friend's last message is
                // updated and listeners are notified. Receipt is then confirmed to the server with
                // status 2.
                case "RMSG_C":
                    NewIncomingMessage nmessage = JsonConvert.DeserializeObject<NewIncomingMessage>(obj);
                    //si aggiorna il lastmessage in lista amici
                    ListStorage.Instance.UpdateLastMessage(nmessage.Text, nmessage.SendId);

                    MessagingCenter.Send<WebSocketWrapper, NewIncomingMessage>(this, "NewIncomingMessage", nmessage);

                    //Confermo la ricezione
                    SendMessageConfirm(nmessage.SendId, nmessage.MessageId, 2);


                    break;

                // Same payload as RMSG_C, but announced under its own name and without a receipt
                // confirmation.
                case "MYSEL_C": // msg sent from another device, since myMessageId is unknown

                    NewIncomingMessage nsend = JsonConvert.DeserializeObject<NewIncomingMessage>(obj);
                    //si aggiorna il lastmessage in lista amici
                    ListStorage.Instance.UpdateLastMessage(nsend.Text, nsend.SendId);
                    MessagingCenter.Send<WebSocketWrapper, NewIncomingMessage>(this, "NewSelIncomingMessage", nsend);
                    break;

                case "GETBROM_R":
                    if (ret.Res == MessageResult.Success)
                    {
                        BroadcastMessagesListMessage broMsgListmessage = JsonConvert.DeserializeObject<BroadcastMessagesListMessage>(obj);
                        MessagingCenter.Send<WebSocketWrapper, NorreNex.Chat.Message[]>(this, "BroadcastMessageListReceived", broMsgListmessage.MessageList);
                    }

                    break;

                case "UPD_C": //update contatto
                    // Storage is updated before the UpdateContact notification, which carries no
                    // payload.
                    UpdateContactMessage ucmessage = JsonConvert.DeserializeObject<UpdateContactMessage>(obj);
                    //update list (sarebbe piu opportuno aggiornare solo nella view list)
                    ListStorage.Instance.UpdateContact(ucmessage);
                    MessagingCenter.Send<WebSocketWrapper>(this, "UpdateContact");
                    
                    break;

                case "NEWBRO_R": //new broadcast list confirmation                   

                    NewBroadcastMessage bnmessage = JsonConvert.DeserializeObject<NewBroadcastMessage>(obj);
                    // Passes the server-assigned list id to listeners.
                    MessagingCenter.Send<WebSocketWrapper, int>(this, "NewBroadcastCompleted", bnmessage.ListId);
                    break;

                case "DELBRO_R": //delete broadcast list confirm                    
                    // DELBRO_R, UPDBRO_R and DELMSGS_R only announce completion. The matching
                    // local change was already made when the command was sent.
                    MessagingCenter.Send<WebSocketWrapper>(this, "BroadcastDeleted");
                    break;

                case "UPDBRO_R": //edit broadcast list confirm
                    
                    // aggiorno view dei broadcast
                    MessagingCenter.Send<WebSocketWrapper>(this, "BroadcastEdited");
                    break;

                case "DELMSGS_R":
                    MessagingCenter.Send<WebSocketWrapper>(this, "ChatDeleted");
                    break;

                //richievsta di attivazione-disattivazione di un servizio
                case "HNDSRV_R":
                    //leggo
                    HandleServiceMessage hsrvmessage = JsonConvert.DeserializeObject<HandleServiceMessage>(obj);
                    //modifico lo status sul listaapp
                    MessagingCenter.Send<WebSocketWrapper, int>(this, "HandleService", hsrvmessage.Mode);

                    break;
            }
        }

        // Send message comfirm ?
        public void SendMessageConfirm(string sendid, string messageid, int status)
        {
            // The reply carries the original sender id, message id and the given status under code
            // RMSG_R.
            connection.Send(
                SerializeObject(new
                {
                    code = "RMSG_R",
                    authid = this.authid,
                    sendid = sendid,
                    msgid = messageid,
                    status = status

                }));
        }

        /// <summary>
        /// download Message List
        /// </summary>
        public void GetMessageList(string recid, int time)
        {
            // Returns once the request is sent. The answer arrives later as GETMEX_R and is
            // delivered as MessageListReceived.
            connection.Send(
                SerializeObject(new
                {
                    code = "GETMEX_C",
                    authid = this.authid,
                    recid = recid,
                    timestampidmsg = time
                }));
        }

        /// <summary>
        /// Download past messages
        /// </summary>
        public void GetPastMessageList(string recid, int time)
        {
            // Same request shape as GetMessageList under GETM_C. The answer comes back as
            // MessageListLessRecentReceived.
            connection.Send(
                SerializeObject(new
                {
                    code = "GETM_C",
                    authid = this.authid,
                    recid = recid,
                    timestampidmsg = time
                }));
        }

        /// <summary>
        /// Download past broadcast messages
        /// </summary>
        public void GetBroadcastMessageList(int idlist, int time)
        {
            // Answered by GETBROM_R, which is delivered as BroadcastMessageListReceived.
            connection.Send(
                SerializeObject(new
                {
                    code = "GETBROM_C",
                    authid = this.authid,
                    idlist = idlist,
                    timestampidmsg = time
                }));
        }

        // Invia un messaggio
        public void SendMessage(string text, string recid)
        {
            connection.Send(
                SerializeObject(new
                {
                    code = "SMSG_C",
                    authid = this.authid,
                    recid = recid,
                    message = text
                }));

            // Storage is updated right after sending, without waiting for SMSG_R.
            ListStorage.Instance.UpdateLastMessage(text, recid);
        }

        /// <summary>
        /// invia un messaggio broadcast su una lista
        /// </summary>
        public void SendBroadcastMessage(string text, string userslist, int idlist)
        {
            connection.Send(
                SerializeObject(new
                {
                    code = "SMSGBL_C",
                    authid = this.authid,
                    idlist = idlist,
                    recidsList = userslist,
                    message = text
                }));

            // aggiorno la lista delle chat aperte
            foreach (string user in userslist.Split(';'))
            {
                // userslist is split on semicolons, so "a;b;c" updates three chats. An empty
                // string still gives one empty id, and a trailing semicolon adds one more.
                ListStorage.Instance.UpdateLastMessage(text, user);
            }
        }

        /// <summary>
        /// Create a new broadcast list
        /// </summary>        
        public void CreateNewBroadcastList(List<string> friends, string name, string usersList)
        {
            // Nothing is stored locally here, because the list id arrives later in NEWBRO_R.
            // SaveBroadcastList is the method that stores a list with its id.
            connection.Send(
                SerializeObject(new
                {
                    code = "NEWBRO_C",
                    authid = this.authid,
                    ListName = name,
                    usersList = usersList
                }));
        }
        // Elimina broadcast list
        public void DeleteBroadcastList(int idlist)
        {
            // tolgo dalla lista broadcast locale
            ListStorage.Instance.DeleteBroadcastList(idlist);
            // The local list is removed before the request is sent, so it is gone locally even if
            // DELBRO_R never arrives.
            connection.Send(
                SerializeObject(new
                {
                    code = "DELBRO_C",
                    authid = this.authid,
                    idlist = idlist
                }));
        }

        //Edit broadcast list
        public void EditBroadcastList(int idList, string name, string usersList)
        {
            // The local edit comes before the request, as with delete. Only the id and users are
            // written locally; the name goes only to the server.
            ListStorage.Instance.EditBroadcastList(idList, usersList);
            connection.Send(
                SerializeObject(new
                {
                    code = "UPDBRO_C",
                    authid = this.authid,
                    ListName = name,
                    idlist = idList,
                    usersList = usersList
                }));
        }

        // Elimina Chat
        public void DeleteChat(string userId)
        {
            // rimuovo da db locale
            ListStorage.Instance.DeleteChat(userId);

            // Local history is removed first, then the server is asked to delete it; DELMSGS_R
            // later sends ChatDeleted.
            connection.Send(
                SerializeObject(new
                {
                    code = "DELMSGS_C",
                    authid = this.authid,
                    recid = userId                    
                }));
        }

        // Richiesta per switch on/off del servizio push
        public void HandleService(HandleService cmdsrv)
        {
            // cmdsrv is serialized as a nested object under msg. The HNDSRV_R reply forwards its
            // mode as HandleService.
            connection.Send(
                SerializeObject(new
                {
                    code = "HNDSRV_C",
                    authid = this.authid,
                    msg = cmdsrv                
                }));
        }

        /// <summary>
        /// Salvataggio locale BroadCastList
        /// </summary>        
        public void SaveBroadcastList(int listId, string listName, string usersList)
        {
            // Storage only; nothing is sent to the server.
            ListStorage.Instance.AddBroadcastList(listId, listName, usersList);
        }


        /// <summary>
        /// Helper method to serialize an object
        /// </summary>
        private string SerializeObject(object obj)
        {
            // Every outgoing command is an anonymous object whose property names become the JSON
            // keys, such as code and authid.
            return JsonConvert.SerializeObject(obj);
        }

        //Gestisce Errori della connessione websocket
        private void Connection_OnError(string obj)
        {
            // Any error marks the attempt as failed. OpenFromRoot clears the flag itself, while
            // Open relies on Init having cleared it.
            Failed = true;
        }

        void Connection_OnLog(string obj)
        {
        }

        private void Connection_OnClose()
        {
            // Raised for closes reported by the connection and by ForceClose. BasePage answers it
            // with the retry popup.
            MessagingCenter.Send<WebSocketWrapper>(this, "ConnectionClose");            
        }

        /// <summary>
        /// Raises the close notification directly after closing, so listeners react at once.
        /// </summary>
        public void ForceClose()
        {
            connection.Close();
            Connection_OnClose();
        }

       
        public async void OpenFromRoot()
        {

            // Unlike Open, clears the flags itself, so a retry is not ended at once by a Failed
            // left from an earlier attempt or timeout.
            Echo = Failed = Opened = false;
            Connecting = true;
            // Open the connection
            connection.Open(WEBSOCKET_HOST);

            //Wait until it connects, fails or times out
            Timeout();
            while (!Opened && !Failed)
                await Task.Delay(10);

            if (!Opened)
            {
                connection.Close();
                // The message BasePage turns into its final warning alert.
                MessagingCenter.Send<WebSocketWrapper>(this, "NotAbleToReconnect");
            }

            Connecting = false;
        }
    }
}
