/*
 * Tracks a five-day daily reward streak and when the next reward may be collected, and persists
 * the day and the last collection times through ES2. Awake loads these values and seeds any
 * missing time with a date far in the past, so the first check succeeds. CanGetReward tests the
 * cooldown against local time, and also against server time once ServerManager has received it.
 * AdvanceDay records a collection and moves the streak on.
 */
using UnityEngine;
using System;

public class DailyRewardManager : MonoBehaviour
{
	/// <summary>
	/// Cooldown after a collection. Example: a reward collected at 10:00 is available again at
	/// 07:00 the next day. If it is not collected until 24 hours after that, at 07:00 the day
	/// after, the streak restarts at day 1.
	/// </summary>
	private int hoursToNextReward = 21;
	DateTime timeGotRewardServer;
	DateTime timeGotRewardLocal;
	public int currentDay;

	/// <summary>
	/// Five entries, one for each streak day that AdvanceDay cycles through.
	/// </summary>
	public static int[] rewardsValue = new int[]{ 100, 150, 200, 300, 1 };

	private static DailyRewardManager instance;
	public static DailyRewardManager Instance
	{
		get{ 
			if (instance == null) {
				instance = (DailyRewardManager)FindObjectOfType (typeof(DailyRewardManager));
			}
			return instance;
		}
	}

	// Use this for initialization
	void Awake () {
		instance = this;
		currentDay = 1;
		if (ES2.Exists ("RewardDay")) {
			currentDay = ES2.Load<int> ("RewardDay");
		}
		if (!ES2.Exists ("TimeRewardServer")) {
			timeGotRewardServer = DateTime.Parse ("01/01/1990 12:00:00");
			ES2.Save<string> (timeGotRewardServer.ToString (), "TimeRewardServer");
		} else {
			timeGotRewardServer = DateTime.Parse (ES2.Load<string> ("TimeRewardServer"));
		}
		if (!ES2.Exists ("TimeRewardLocal")) {
			timeGotRewardLocal = DateTime.Parse ("01/01/1990 12:00:00");
			ES2.Save<string> (timeGotRewardLocal.ToString (), "TimeRewardLocal");
		} else {
			timeGotRewardLocal = DateTime.Parse (ES2.Load<string> ("TimeRewardLocal"));
		}
	}
	public bool CanGetReward(){
	
		if (ServerManager.Instance.receivedServerTime) {
			// Once server time is known, both clocks must be past the cooldown, so the local clock
			// alone can't unlock a reward. The streak reset below still measures local time only.
			if (System.DateTime.Now >= timeGotRewardLocal.AddHours (hoursToNextReward) && ServerManager.Instance.GetUpdatedServerTime () >= timeGotRewardServer.AddHours (hoursToNextReward)) {
			if ((System.DateTime.Now - timeGotRewardLocal.AddHours(hoursToNextReward)).TotalHours >= 24){
					currentDay = 1;
					ES2.Save (currentDay, "RewardDay");
				}
				return true;
			}
		} else
		{
			if (System.DateTime.Now >= timeGotRewardLocal.AddHours (hoursToNextReward))
			{
				Debug.Log((System.DateTime.Now - timeGotRewardLocal.AddHours(hoursToNextReward)).TotalHours);
				if ((System.DateTime.Now - timeGotRewardLocal.AddHours(hoursToNextReward)).TotalHours >= 24){
					currentDay = 1;
					ES2.Save (currentDay, "RewardDay");
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Wraps day 5 back to 1: 5 becomes 6, which becomes 1. The server timestamp is updated only
	/// when server time is known; otherwise the old value stays.
	/// </summary>
	public void AdvanceDay(){
		currentDay++;
		if(currentDay == 6)
			currentDay = 1;
		ES2.Save (currentDay, "RewardDay");
		if (ServerManager.Instance.receivedServerTime) {
			timeGotRewardServer = ServerManager.Instance.GetUpdatedServerTime ();
			ES2.Save<string> (timeGotRewardServer.ToString (), "TimeRewardServer");
		} 
		timeGotRewardLocal = DateTime.Now;
		ES2.Save<string> (timeGotRewardLocal.ToString (), "TimeRewardLocal");
	}

	/// <summary>
	/// On resume from the background, re-enables collection and opens the daily rewards screen if
	/// the main menu is showing. CanGetReward may also reset the streak as a side effect.
	/// </summary>
	void OnApplicationPause(bool paused){
		if (!paused) {
			if (CanGetReward ()) {
				ScreenManager.Instance.screenDailyRewards.alreadyCollected = false;
				if (ScreenManager.Instance.currentScreen == ScreenManager.Instance.screenMainMenu) {
					ScreenManager.Instance.ShowUpon (ScreenManager.Instance.screenDailyRewards);
				}
			}
		}
	}
}
