using UnityEngine.iOS;

/// <summary>
/// Schedules the reminder to come back and play, a day after the game is started.
/// </summary>
public class LocalNotificationManager {

	static bool initialized;

	// Once a run, though the title screen calls it each time it opens.
	public static void Init() {
		if ( initialized ) {
			return;
		}
		var notification = new LocalNotification();
		notification.fireDate = System.DateTime.Now.AddDays( 1 );
		notification.alertBody = "New stages are waiting. Come back and run!";
		NotificationServices.ScheduleLocalNotification( notification );
		initialized = true;
	}
}
