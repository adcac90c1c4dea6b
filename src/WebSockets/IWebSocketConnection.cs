/*
 * Disposable web socket contract: open a URL with an optional protocol, send text and close. It
 * raises events for open, close, dispose, error, message and log, and the dispose event passes the
 * connection itself.
 */
using System;

namespace NorreNex.WebSockets
{
	public interface IWebSocketConnection : IDisposable
	{
		bool IsOpen { get; }

        void Open(string url, string protocol = null);

		void Close();

		void Send(string message);

		event Action OnOpened;

		event Action OnClosed;

		event Action<IWebSocketConnection> OnDispose;

		event Action<string> OnError;

		event Action<string> OnMessage;

        event Action<string> OnLog;
	}
}
