// Stand-in for the Unity engine: UnityEngine.iOS.NotificationServices. Nothing is scheduled; each
// notification is written as one line on standard output.
using System;
using System.Globalization;

namespace UnityEngine.iOS {
	public static class NotificationServices {
		public static void ScheduleLocalNotification(LocalNotification notification) {
			Console.Out.WriteLine("Notification " + notification.fireDate.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " " + notification.alertBody);
		}
	}
}
