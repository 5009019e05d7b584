// Stands in for the device's local notification service (what NotificationManager registers with, schedules and cancels on): it records what is scheduled.
using System.Collections.Generic;

namespace Notifications
{
    public static class LocalNotifications
    {
        public class Notification
        {
            public string Title;
            public string Message;
            public int Seconds;
        }

        /// <summary>Whether the app has registered for notifications.</summary>
        public static bool Registered;

        /// <summary>The notifications waiting to be shown, by id.</summary>
        public static Dictionary<int, Notification> Scheduled = new Dictionary<int, Notification>();

        public static void Register()
        {
            Registered = true;
        }

        public static void Schedule(int id, string title, string message, int seconds)
        {
            Scheduled[id] = new Notification { Title = title, Message = message, Seconds = seconds };
        }

        public static void Cancel(int id)
        {
            Scheduled.Remove(id);
        }
    }
}
