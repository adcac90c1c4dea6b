using System;

namespace NorreNex.WebSockets
{
    /// <summary>
    /// Creates the platform's WebSocket connection. The platform makes its implementation known
    /// through Link before the first Create.
    /// </summary>
    public static class WebSocketFactory
    {
        /// <summary>
        /// Builds a new connection; set by the platform's Link.
        /// </summary>
        public static Func<IWebSocketConnection> Factory { get; set; }

        /// <summary>
        /// Returns a new, not yet opened connection each time.
        /// </summary>
        public static IWebSocketConnection Create()
        {
            return Factory();
        }
    }
}
