// Stands in for the UTNotifications asset: the manager records (and prints) what is scheduled and cancelled instead of posting notifications.
using System.Collections.Generic;

namespace UTNotifications
{
	public class ReceivedNotification { }

	public class ScheduledNotification
	{
		public int triggerInSeconds;
		public string title;
		public string text;
		public int id;
	}

	public class Manager
	{
		public delegate void OnNotificationClickedHandler(ReceivedNotification notification);
		public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);

		/// <summary>
		/// Never raised by this stub, unlike the asset, which raises them when notifications arrive
		/// or are tapped.
		/// </summary>
		public event OnNotificationClickedHandler OnNotificationClicked;
		public event OnNotificationsReceivedHandler OnNotificationsReceived;

		static Manager _instance;
		public static Manager Instance { get { if (_instance == null) _instance = new Manager(); return _instance; } }

		// For tests: what is scheduled now, and every notification a cancel removed.
		public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();
		public readonly List<ScheduledNotification> Cancelled = new List<ScheduledNotification>();

		/// <summary>
		/// Always true and ignores its arguments, whereas the asset reports whether initialization
		/// succeeded.
		/// </summary>
		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			return true;
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
		{
			Scheduled.RemoveAll(n => n.id == id);
			Scheduled.Add(new ScheduledNotification { triggerInSeconds = triggerInSeconds, title = title, text = text, id = id });
			System.Console.WriteLine("[Notification] scheduled " + id + " in " + triggerInSeconds + " s: " + title + ": " + text);
		}

		public void CancelAllNotifications()
		{
			Cancelled.AddRange(Scheduled);
			System.Console.WriteLine("[Notification] cancelled all (" + Scheduled.Count + ")");
			Scheduled.Clear();
		}
	}
}
