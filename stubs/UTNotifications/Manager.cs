// Plain stand-in for UTNotifications: nothing is shown; scheduled notifications are logged and kept in Manager.Instance.Scheduled.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class Manager
	{
		public class Notification
		{
			public int id;
			public int seconds;
			public string title;
			public string text;
		}

		static readonly Manager _instance = new Manager();

		public readonly List<Notification> Scheduled = new List<Notification>();

		Manager()
		{
		}

		public static Manager Instance
		{
			get { return _instance; }
		}

		public bool Initialized { get; private set; }

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			Initialized = true;
			return true;
		}

		// This form carries no id; it is kept under id 0.
		public void ScheduleNotification(int triggerInSeconds, string title, string text)
		{
			ScheduleNotification(triggerInSeconds, title, text, 0);
		}

		// A notification scheduled under an id already in use replaces the earlier one.
		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
		{
			Scheduled.RemoveAll(n => n.id == id);
			Scheduled.Add(new Notification { id = id, seconds = triggerInSeconds, title = title, text = text });
			UnityEngine.Debug.Log("[UTNotifications] scheduled " + id + " in " + triggerInSeconds + " s: " + title + ": " + text);
		}

		public void CancelNotification(int id)
		{
			UnityEngine.Debug.Log("[UTNotifications] cancelled " + id);
			Scheduled.RemoveAll(n => n.id == id);
		}
	}
}
