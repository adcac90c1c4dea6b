/*
 * Plain data holder describing one local notification: text, identifiers, icon and scheduled time.
 */
using System;

namespace NorreNex.Droid.LocalNotifications
{
    public class LocalNotification
    {
        public String Title { get; set; }
        public String Body { get; set; }
        public Int32 Id { get; set; }
        public Int32 IconId { get; set; }
        public DateTime NotifyTime { get; set; }
    }
}
