/*
 * Keeps one preconfigured local notification per NotificationType and lets callers schedule or
 * cancel it by type. Awake builds the three ELANNotification objects with IDs 0, 1 and 2 and
 * localized messages, so Schedule and CancelLocalNotification depend on Awake having run first.
 * Schedule cancels the stored notification of that type before it sets the new fire date and
 * sends, so a reschedule goes through a cancel each time.
 */
using UnityEngine;
using System;

public class NotificationManager : MonoBehaviour
{
	private ELANNotification notificationReward;
	private ELANNotification notificationLastReward;
	private ELANNotification notificationNewEvent;

	private static NotificationManager instance;
	/// <summary>
	/// Returns the instance assigned in Awake, or searches the scene if it is read before Awake; it
	/// stays null when no NotificationManager exists in the scene.
	/// </summary>
	public static NotificationManager Instance
	{ 
		get 
		{
			if(instance == null)
			{
				instance = GameObject.FindObjectOfType<NotificationManager>();
			}
			return instance; 
		}
	}

	/// <summary>
	/// Assigns the singleton and builds the three stored notifications, each with its own ID so
	/// each type can be cancelled separately.
	/// </summary>
	void Awake()
	{
		instance = this;
		notificationReward = new ELANNotification ();
		notificationReward.ID = 0;
		notificationReward.title = "Mr. Square";
		notificationReward.message = Localization.Get("PushNotification2");
		notificationReward.useSound = true;
		notificationReward.useVibration = false;

		notificationLastReward = new ELANNotification ();
		notificationLastReward.ID = 1;
		notificationLastReward.title = "Mr. Square";
		notificationLastReward.message = Localization.Get("PushNotification3");
		notificationLastReward.useSound = true;
		notificationLastReward.useVibration = false;

		notificationNewEvent = new ELANNotification ();
		notificationNewEvent.ID = 2;
		notificationNewEvent.title = "Mr. Square";
		notificationNewEvent.message = Localization.Get("PushNotification1");
		notificationNewEvent.useSound = true;
		notificationNewEvent.useVibration = false;
	}

	public void Schedule(NotificationType type, DateTime fireDate)
	{
		// This fresh object is only a fallback; each known type replaces it with its stored
		// instance, so the stored object is the one whose fire date changes.
		ELANNotification notification = new ELANNotification ();
		switch (type) {
		case NotificationType.Reward:
			notification = notificationReward;
			break;
		case NotificationType.LastReward:
			notification = notificationLastReward;
			break;
		case NotificationType.NewEvent:
			notification = notificationNewEvent;
			break;
		}
		// Cancelling first removes any earlier pending notification of this type before the new
		// date is sent.
		CancelLocalNotification(type);
		notification.setFireDate(fireDate);
		notification.send ();
		Debug.Log("NOTIFICATION SET: " + type);
	}

	/// <summary>
	/// Works on the stored objects, so it throws if called before Awake has created them.
	/// </summary>
	public void CancelLocalNotification(NotificationType type)
	{
		switch (type) {
		case NotificationType.Reward:
			notificationReward.cancel ();
			break;
		case NotificationType.LastReward:
			notificationLastReward.cancel ();
			break;
		case NotificationType.NewEvent:
			notificationNewEvent.cancel ();
			break;
		}
	}

	public enum NotificationType
	{
		Reward, LastReward, NewEvent
	}
}
