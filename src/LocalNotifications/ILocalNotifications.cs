using NorreNex.WebSockets;

namespace NorreNex.LocalNotifications
{
    /// <summary>
    /// Interface for LocalNotifications
    /// </summary>
    public interface ILocalNotifications
    {
        /// <summary>
        /// Show Notification
        /// </summary>
        /// <param name="id">Id</param>
        /// <param name="title">Title</param>
        /// <param name="body">Body</param>
        void Show(string title, string body, Friend friend, int id = 0);

        /// <summary>
        /// Cancel Notification
        /// </summary>
        /// <param name="id">id</param>
        void Cancel(int id);

        /// <summary>
        /// Takes no id, unlike Cancel. When Show is called without an id, the id is 0.
        /// </summary>
        void CancelAll();
    }
}
