/*
 * Wraps a rewarded video ad and an interstitial ad behind one scene-wide singleton. Awake
 * subscribes to the rewarded-video events. Four seconds later DelayFirstLoads requests the first
 * ads, and it skips the interstitial when the save data has ads disabled. The rewarded-video
 * callbacks only set flags, and Update reads them on a later frame to resume sound, grant the
 * reward picked by rewardType, log the view and request the next video. Callers set rewardType
 * before ShowRewardedVideo so that Update knows which reward to grant.
 */
using System;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using Prime31;

public class AdsManager : MonoBehaviour
{
	private RewardBasedVideoAd rewardBasedVideo;
	private AdRequest requestRewarded;

	InterstitialAd interstitial;
	private AdRequest requestInterstitial;

	private bool rewardBasedEventHandlersSet;
	/// <summary>
	/// Set while a rewarded load is in flight, so repeated LoadRewardedVideo calls don't start
	/// overlapping requests; the loaded and failed handlers clear it.
	/// </summary>
	private bool loadingVideo;

	 public Rewards.RewardType rewardType;

	 /// <summary>
	 /// True from the opening callback until the closed or rewarded callback.
	 /// </summary>
	 bool videoIsOpen;

	 string rewardAdUnitId = "YOUR_REWARDED_AD_UNIT_ID";
	 string interstitialAdUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

	 private static AdsManager instance;
	 public static AdsManager Instance
	{
		get{ 
			if (instance == null) {
				instance = (AdsManager)FindObjectOfType (typeof(AdsManager));
			}
			return instance;
		}
	}

	void Awake ()
	{
		instance = this;
		this.rewardBasedVideo = RewardBasedVideoAd.Instance;

		// The flag keeps this object from subscribing its handlers more than once.
		if (rewardBasedEventHandlersSet == false) {
			rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded; // VIDEO CARREGADO!
			rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
			rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened; // INICIO DO VIDEO
			rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded; // GANHOU REWARD DO VIDEO
			rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed; // VIDEO FECHADO

			rewardBasedEventHandlersSet = true;
		}
		Invoke ("DelayFirstLoads", 4f);
	}

	/// <summary>
	/// Returns true while a rewarded video is open. It reads the static field assigned in Awake, so
	/// an AdsManager must have woken first.
	/// </summary>
	public static bool OnBackPressed ()
	{
		return instance.videoIsOpen;
	}

	void DelayFirstLoads(){
		if(!SaveManager.Instance.adsDisabled)
			LoadInterstitial ();
		LoadRewardedVideo();
	}

	public void LoadRewardedVideo(){
		if (!loadingVideo) {
			loadingVideo = true;
			requestRewarded = new AdRequest.Builder ().Build ();
			rewardBasedVideo.LoadAd (requestRewarded, rewardAdUnitId);
		}
	}

	/// <summary>
	/// Sound is paused only when a video is loaded, but Show is called either way. The matching
	/// UnPause happens in Update after the closed or rewarded callback fires.
	/// </summary>
	public void ShowRewardedVideo ()
	{
		if (HasRewardedVideo()) {
			print ("PAUSE AUDIO!!!");
			SoundManager.Pause();
		}
		rewardBasedVideo.Show ();
	}

	public bool HasRewardedVideo(){
		return rewardBasedVideo.IsLoaded ();
	}
	//INTERSTITIAL
	public void LoadInterstitial(){
		// Each load replaces the previous interstitial and destroys the old one first.
		// ShowInterstitial and HasInterstitial act on whichever one was created last, so they need
		// at least one load beforehand.
		if (interstitial != null) {
			interstitial.Destroy ();
		}
		interstitial = new InterstitialAd(interstitialAdUnitId);

		// Request an interstitial ad.
		requestInterstitial = new AdRequest.Builder().Build();
		interstitial.LoadAd(requestInterstitial);
	}

	public void ShowInterstitial(){
		interstitial.Show ();
	}

	public bool HasInterstitial(){
		return interstitial.IsLoaded ();
	}
	//INTERSTITIAL[END]

	bool rewardedVideoClosed;
	/// <summary>
	/// The ad callbacks set rewardedVideoClosed and rewardedVideoSuccess. Update consumes them and
	/// resets each one after acting, so its work runs once per event.
	/// </summary>
	bool rewardedVideoSuccess;

	void Update(){
		if (rewardedVideoClosed) {
			SoundManager.UnPause ();
			rewardedVideoClosed = false;
		}
		// Example: with rewardType Continue, the continue screen is hidden with a background fade
		// and the current minigame resumes. DailyReward2x passes 2 to the daily rewards screen.
		// Any other type grants nothing here but still reloads and logs the view.
		if(rewardedVideoSuccess)
		{
			Debug.Log ("REWARD USER!!!");
			if (rewardType == Rewards.RewardType.Reward)
			{
				PopupBankManager.Instance.ShowPopupClaim("WatchVideoReward", new string[]{StoreManager.watchVideoReward.ToString()});
			} else if (rewardType == Rewards.RewardType.Continue) {
				ScreenManager.Instance.screenMinigameContinue.fadeOutBackground = true;
				ScreenManager.Instance.Hide (ScreenManager.Instance.screenMinigameContinue);
				EventManager.Instance.currentMinigame.Continue ();
			} else if (rewardType == Rewards.RewardType.DailyReward2x) {
				ScreenManager.Instance.screenDailyRewards.GetReward(2);
			}
			// Requests the next video after each reward; the loadingVideo guard drops this request
			// if a load is already pending.
			LoadRewardedVideo();
			ScreenManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("RewardedVideo").
				SetEventAction("Watched").SetEventLabel("" + rewardType));
			rewardedVideoSuccess = false;
		}
	}

	#region RewardedVideo events
	private void HandleRewardBasedVideoOpened (object sender, EventArgs args)
	{
		videoIsOpen = true;
	}

	void HandleRewardBasedVideoClosed (object sender, EventArgs args)
	{
		videoIsOpen =  false;
		rewardedVideoClosed = true;
	}

	/// <summary>
	/// The rewarded and closed callbacks both set rewardedVideoClosed, so sound resumes even if
	/// only one of them arrives.
	/// </summary>
	void HandleRewardBasedVideoRewarded (object sender, Reward args)
	{
		videoIsOpen =  false;
		rewardedVideoClosed = true;
		rewardedVideoSuccess = true;
	}

	private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
		loadingVideo = false;

		print("VIDEO LOADED!");
	}

	/// <summary>
	/// Clearing loadingVideo on failure lets a later LoadRewardedVideo call try again; nothing here
	/// retries on its own.
	/// </summary>
	private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		loadingVideo = false;
		print("VIDEO FAILED TO LOAD: " + args.Message);
	}
	#endregion
	//BUTTONS
	public void ButtonLoadInterstitial(){
		// The Button methods only forward to the public load and show methods, which gives UI
		// events entry points without parameters.
		LoadInterstitial ();
	}
	public void ButtonShowInterstitial(){
		ShowInterstitial ();
	}
	public void ButtonLoadRewarded(){
		LoadRewardedVideo ();
	}
	public void ButtonShowRewarded(){
		ShowRewardedVideo ();
	}
}
