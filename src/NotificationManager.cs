/*
 * Schedules and cancels local notifications through Notifications.LocalNotifications, using a
 * fixed id for each kind: 1 for the free diamond, 2 for the daily reward and 3 for full stamina.
 * Start publishes the instance in self and registers one frame later.
 */
using UnityEngine;
using System.Collections;

public class NotificationManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Start; null until Start has run.
    /// </summary>
    public static NotificationManager self;

	public IEnumerator Start () {


		self = this;
        // Registration waits until the end of the first frame.
        yield return new WaitForEndOfFrame();
        RegisterForNotif();
    }

    public void CancelFreeDiamondNotif()
    {
        CancelLocalNotification(1);
    }

    public void SetFreeDiamondNotif(int time)
    {
        // Cancels first so that at most one pending notification remains for this id.
        CancelLocalNotification(1);
        ScheduleLocalNotification(Application.productName, "Your FREE diamond is ready!", time, 1);
    }

    public void SetDailyRewardNotification(int time)
    {
        CancelLocalNotification(2);
        ScheduleLocalNotification(Application.productName, "Your daily reward is ready!", time, 2);
    }

	public void SetStaminaFullNotification(int time)
	{
		CancelLocalNotification(3);
        ScheduleLocalNotification(Application.productName, "Your stamina has fully restored!", time, 3);
	}

    void RegisterForNotif()
    {
        Notifications.LocalNotifications.Register();
    }

    /// <summary>
    /// seconds is the delay before the notification shows; id selects which pending one it
    /// replaces.
    /// </summary>
    public void ScheduleLocalNotification(string title, string message, int seconds, int id)
    {
        Notifications.LocalNotifications.Schedule(id, title, message, seconds);
    }

    public void CancelLocalNotification(int id)
    {
        Notifications.LocalNotifications.Cancel(id);
    }
}
