// Stand-in for the Unity engine: UnityEngine.iOS.LocalNotification, a notification to schedule.
using System;

namespace UnityEngine.iOS {
	public class LocalNotification {
		public DateTime fireDate { get; set; }
		public string alertBody { get; set; }
	}
}
