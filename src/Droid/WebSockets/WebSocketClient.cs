using System;
using System.Net;
using System.Net.Sockets;
using NorreNex.WebSockets;
using SuperSocket.ClientEngine;
using WebSocket4Net;

namespace NorreNex.Droid.WebSockets
{
    /// <summary>
    /// IWebSocketConnection over WebSocket4Net. Each Open starts a new WebSocket4Net socket, and
    /// its events are passed on as the interface's events; a socket replaced by a later Open
    /// reports nothing. OnClosed reports the end of a connection that was open: a failed opening
    /// is reported by OnError alone.
    /// </summary>
    public class WebSocketClient : IWebSocketConnection
    {
        private WebSocket webSocket;

        /// <summary>
        /// Set by Close: a closing the app asked for is not reported through OnClosed, since the
        /// caller already knows (ForceClose reports it itself).
        /// </summary>
        private bool closedByApp;

        public event Action OnOpened;
        public event Action OnClosed;
        public event Action<IWebSocketConnection> OnDispose;
        public event Action<string> OnError;
        public event Action<string> OnMessage;
        public event Action<string> OnLog;

        /// <summary>
        /// Makes WebSocketFactory.Create return a new WebSocketClient.
        /// </summary>
        public static void Link()
        {
            WebSocketFactory.Factory = () => new WebSocketClient();
        }

        public bool IsOpen
        {
            get
            {
                return webSocket != null && webSocket.State == WebSocketState.Open;
            }
        }

        public void Open(string url, string protocol = null)
        {
            var socket = new WebSocket(url, protocol ?? string.Empty) { Proxy = new DirectConnector() };
            var opened = false;
            webSocket = socket;
            closedByApp = false;

            socket.Opened += (sender, e) =>
            {
                if (socket != webSocket)
                    return;
                opened = true;
                OnLog?.Invoke("Opened " + url);
                OnOpened?.Invoke();
            };
            socket.Closed += (sender, e) =>
            {
                if (socket != webSocket)
                    return;
                OnLog?.Invoke("Closed " + url);
                if (opened && !closedByApp)
                    OnClosed?.Invoke();
            };
            socket.Error += (sender, e) =>
            {
                if (socket != webSocket)
                    return;
                OnLog?.Invoke("Error " + e.Exception?.Message);
                OnError?.Invoke(e.Exception?.Message);
            };
            socket.MessageReceived += (sender, e) =>
            {
                if (socket != webSocket)
                    return;
                OnMessage?.Invoke(e.Message);
            };
            // The app speaks text only; binary frames are just logged.
            socket.DataReceived += (sender, e) =>
            {
                if (socket != webSocket)
                    return;
                OnLog?.Invoke("Data received: " + e.Data.Length + " bytes");
            };
            socket.Open();
        }

        public void Close()
        {
            closedByApp = true;
            webSocket?.Close();
        }

        public void Send(string message)
        {
            webSocket.Send(message);
        }

        public void Dispose()
        {
            Close();
            webSocket?.Dispose();
            webSocket = null;
            OnDispose?.Invoke(this);
        }

        /// <summary>
        /// Connects the TCP socket that WebSocket4Net then speaks over. Its own connect
        /// (SuperSocket.ClientEngine 0.9.0) now and then never completes on .NET: it drops a connect
        /// to an address that completes at once, and may take one name lookup twice.
        /// </summary>
        private class DirectConnector : IProxyConnector
        {
            public event EventHandler<ProxyEventArgs> Completed;

            public async void Connect(EndPoint remoteEndPoint)
            {
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    await socket.ConnectAsync(remoteEndPoint);
                }
                catch (Exception e)
                {
                    socket.Dispose();
                    Completed?.Invoke(this, new ProxyEventArgs(e));
                    return;
                }
                Completed?.Invoke(this, new ProxyEventArgs(socket));
            }
        }
    }
}
