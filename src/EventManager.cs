/*
 * Holds the three minigames and the event schedule supplied from the server. SetEventSchedule
 * picks the running minigame and decides whether the event is new since the last saved one. If it
 * is new, prizes are reset and a notification is scheduled for the next event. EventHasEnded
 * compares server time with the schedule, and event purchases are stored per id through ES2.
 */
using System;
using UnityEngine;

public class EventManager : MonoBehaviour
{

	private static EventManager instance;
	public static EventManager Instance
	{
		get{ 
			if (instance == null) {
				instance = (EventManager)FindObjectOfType (typeof(EventManager));
			}
			return instance;
		}
	}

	public bool loadedInfoFromServer;
	public Minigame currentMinigame;
	public Minigame currentMinigameOnServer;
	public Minigame minigame1;
	public Minigame minigame2;
	public Minigame minigame3;

	public Minigame[] minigames;

	public static int[] prizeCoinsValues = new int[]{ 100, 300 };

	public DateTime timeEventStart;
	public int hoursToNextEvent;
	public int[] eventsOrder;
	public int qtyPlays;
	/// <summary>
	/// Index i holds event id i+1. Awake fills only as many slots as there are minigames, and
	/// PurchaseEvent takes the 1-based id.
	/// </summary>
	public bool[] eventsPurchased = new bool[10];
	
	
	// Use this for initialization
	void Awake ()
	{
		instance = this;

		minigame1.Load();
		minigame2.Load();
		minigame3.Load();
		for(int i = 0; i < minigames.Length; i++)
		{
			eventsPurchased[i] = ES2.Exists("EventPurchased" + (i+1));
		}
	}
	public void SetEventSchedule(int[] eventsOrder, DateTime timeEventStart, int hoursToNextEvent)
	{
		this.eventsOrder = eventsOrder;
		this.timeEventStart = timeEventStart;
		this.hoursToNextEvent = hoursToNextEvent;
		// Only ids 1 to 3 select a minigame; any other first entry leaves currentMinigameOnServer
		// unchanged.
		switch (eventsOrder [0])
		{
		case 1:
			currentMinigameOnServer = minigame1;
			break;
		case 2:
			currentMinigameOnServer = minigame2;
			break;
		case 3:
			currentMinigameOnServer = minigame3;
			break;
		}

		int lastEventSaved = ES2.Exists("LastEvent") ? ES2.Load<int>("LastEvent") : 0;
		// With no saved date, the default DateTime is the earliest possible value, so the four-day
		// test below passes.
		DateTime lastTimeEventStart = ES2.Exists("DateLastEvent") ? Convert.ToDateTime(ES2.Load<string>("DateLastEvent")) : new DateTime();
		bool hasEventChanged = eventsOrder[0] != lastEventSaved;
		// Example: the saved event is 2 and the server now sends 3, so the event counts as new.
		// With the same id, it counts as new again once server time passes four days after the
		// saved start.
		if (hasEventChanged || ServerManager.Instance.GetUpdatedServerTime() > lastTimeEventStart.AddDays(4))
		{
			ScreenManager.Instance.screenMainMenu.SetEventNotification(true);
			ES2.Save<int>(eventsOrder[0], "LastEvent");
			ES2.Save<string>(timeEventStart.ToString(), "DateLastEvent");
			EventManager.Instance.ResetAllPrizes();
			//schedule notification for next event
			double minutesToNextEvent = (timeEventStart.AddHours(hoursToNextEvent) - ServerManager.Instance.GetUpdatedServerTime()).TotalMinutes;
			print ("Minutes to Next event: " + minutesToNextEvent);
			if(minutesToNextEvent > 0)
			{
				NotificationManager.Instance.Schedule (NotificationManager.NotificationType.NewEvent, DateTime.Now.AddMinutes(minutesToNextEvent));
				print ("SCHEDULE Event");
			}
		}
		else
		{
			// GetInt returns 0 for a key that was never stored, so the notification also shows in
			// that case.
			if(PlayerPrefs.GetInt("OpenedEvent") == 0)
			{
				ScreenManager.Instance.screenMainMenu.SetEventNotification(true);
			}
		}
		loadedInfoFromServer = true;
	}

	/// <summary>
	/// Every call after the end resets all prizes again. Without server time, this reports the
	/// event as not ended.
	/// </summary>
	public bool EventHasEnded()
	{
		if (ServerManager.Instance.receivedServerTime && ServerManager.Instance.GetUpdatedServerTime () >= timeEventStart.AddHours( hoursToNextEvent)) {
			EventManager.Instance.ResetAllPrizes ();
			Debug.Log ("EVENTO ACABOU");
			return true;
		}
		return false;
	}

	public void ResetAllPrizes(){
		for (int i = 0; i < minigames.Length; i++) {
			minigames [i].ResetPrizes ();
		}
		print ("RESET PRIZES");
	}

	public void PurchaseEvent(int eventId){
		eventsPurchased [eventId - 1] = true;
		ES2.Save<bool> (true, "EventPurchased" + eventId);
	}
}
