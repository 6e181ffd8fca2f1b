/*
 * Drives the main menu screen. Start sets the starting offsets and trims the bottom row when
 * SaveManager.isAmazonBuild is set. Show activates the screen and starts the open animation, and
 * EndHide deactivates it. Each navigation button returns early while ScreenManager.Animating is
 * set, closes the social popup and asks ScreenManager to show or overlay another screen.
 * Achievement and leaderboard buttons sign in through Social.localUser.Authenticate when needed,
 * record the outcome under the DeclinedLogin key and copy the user id to ServerManager on success.
 * After the open animation, the daily rewards screen may follow unless a cross-promotion popup is
 * showing.
 */
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public partial class ScreenMainMenu : MonoBehaviour, IScreen {
	public Transform content, title;
	public Transform[] buttonsCenter;
	public Transform[] buttonDown;
	public Transform parentButtonsDown;
	public GameObject eventNotification;
	public TweenScale tweenScaleEvent;
	public GameObject popupCrossAd;
	public UISprite spriteBlackMask;
	public GameObject[] spritesSocial;
	public Transform socialPopup;
	int qtyOpen = 0;
	/// <summary>
	/// Read by ButtonSocial to choose between closing and opening the social popup.
	/// </summary>
	bool socialPopupOpen = false;
	
	public UITexture uiTextureCrossAd;
	
	void Start(){
		// The first social sprite is hidden and the second shown; ScreenMinigameComplete does the
		// same with its own pair.
		spritesSocial[0].SetActive(false);
		spritesSocial[1].SetActive(true);
		
		if (SaveManager.Instance.isAmazonBuild){
			// With isAmazonBuild set, the bottom row's parent moves to local x 73 and bottom
			// buttons 2 and 3 are hidden, so buttonDown needs at least four entries.
			parentButtonsDown.SetLocalPositionX(73);
			buttonDown[2].gameObject.SetActive(false);
			buttonDown[3].gameObject.SetActive(false);
		}
		// Starting offsets applied once: center buttons at local x -440, bottom buttons at local y
		// -400, title at local y 500.
		for (int i = 0; i < buttonsCenter.Length; i++){
			buttonsCenter[i].SetLocalPositionX(-440);
		}
		for (int j = 0; j < buttonDown.Length; j++){
			buttonDown[j].SetLocalPositionY(-400);
		}
		title.SetLocalPositionY(500);
	}
	
	/// <summary>
	/// When disabled, the scale tween is stopped and its transform reset to scale 1, so it is not
	/// left at whatever scale the tween had reached.
	/// </summary>
	public void SetEventNotification(bool enable){
		eventNotification.SetActive(enable);
		tweenScaleEvent.enabled = enable;
		if (!enable)
			tweenScaleEvent.transform.SetScale(1);
	}
	
	/// <summary>
	/// Does nothing when isAmazonBuild is set. The callback runs after the sign-in attempt. On
	/// success it stores false under DeclinedLogin, runs CheckFirstSocialLogin and copies the local
	/// user id into ServerManager.userId. On failure it stores true.
	/// </summary>
	public void InitSocialPlatform(){
		if (!SaveManager.Instance.isAmazonBuild){
			Social.localUser.Authenticate ((bool success) => {
					if (success){
						ES2.Save(false, "DeclinedLogin");
						SaveManager.Instance.CheckFirstSocialLogin();
						ServerManager.Instance.userId = Social.localUser.id;
					}else{
						ES2.Save(true, "DeclinedLogin");
						print("FAIL TO LOGIN");
					}
				});
		}
	}
	
	public void Show(){
		gameObject.SetActive(true);
		AnimateOpen();
	}
	
	/// <summary>
	/// Returns until CrossAdsManager reports isFetched. The view report coroutine runs on
	/// CrossAdsManager rather than on this screen, so deactivating this object does not stop it.
	/// </summary>
	public void ShowCrossAd(){
		if(CrossAdsManager.Instance.isFetched == false){
			return;
		}
		print("SHOW CROSS AD");
		CrossAdsManager.Instance.StartCoroutine(CrossAdsManager.Instance.ReportAdView());
   		uiTextureCrossAd.mainTexture = CrossAdsManager.Instance.textureAd;
		
		popupCrossAd.SetActive(true);	
	}
	
	public void Hide(){
		AnimateHide();
	}
	
	public void Back(){
		// The popup receives this object and the name ConfirmQuit, which matches the private
		// method below that calls Application.Quit.
		PopupDalrimex.Instance.ShowPopupYesNo(this.gameObject, "QuitMessage", "ConfirmQuit", string.Empty);
	}
	
	/// <summary>
	/// Clears Animating, then overlays daily rewards only when the cross ad popup is hidden,
	/// rewards are not yet collected and DailyRewardManager allows a reward. While the popup is
	/// open, ButtonCloseAd repeats this check when it is dismissed.
	/// </summary>
	void EndShow(){
		ScreenManager.Instance.Animating = false;
		
		if (!popupCrossAd.activeSelf && !ScreenManager.Instance.screenDailyRewards.alreadyCollected && 
		    DailyRewardManager.Instance.CanGetReward()){
			ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenDailyRewards);
		}
	}
	
	public void CheckShowCrossAd(){
	}
	
	void EndHide(){
		gameObject.SetActive(false);
		ScreenManager.Instance.Animating = false;
	}
	
	public void ButtonPlay(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		CloseSocialPopup();
		ScreenManager.Instance.Show(ScreenManager.Instance.screenChapterSelect);
	}
	
	public void ButtonWorkshop(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		CloseSocialPopup();
		// Marks the workshop as entered from the main menu and resets it before showing it.
		ScreenManager.Instance.screenWorkshop.fromChapterSelect = false;
		ScreenManager.Instance.screenWorkshop.fromMainMenu = true;
		ScreenManager.Instance.screenWorkshop.ResetWorkshopScreen();
		ScreenManager.Instance.Show(ScreenManager.Instance.screenWorkshop);
	}
	
	public void ButtonCustomize(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		CloseSocialPopup();
		ScreenManager.Instance.Show(ScreenManager.Instance.screenCustomize);
	}
	
	public void ButtonEvents(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		CloseSocialPopup();
		// The server route is taken in two cases: event info was never loaded, or it was loaded
		// but the event has ended, in which case screenEvents.loaded is cleared first. Otherwise
		// the events screen opens directly.
		if (!EventManager.Instance.loadedInfoFromServer){
			InternetChecker.Instance.CheckInternetAndExecuteOnServer("GetEventsInfoAndOpenScreen", true);
		}else if (EventManager.Instance.EventHasEnded()){
			ScreenManager.Instance.screenEvents.loaded = false;
			InternetChecker.Instance.CheckInternetAndExecuteOnServer("GetEventsInfoAndOpenScreen", true);
		}else{
			ScreenManager.Instance.Show(ScreenManager.Instance.screenEvents);
		}
	}
	
	public void ButtonAbout(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		CloseSocialPopup();
		ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenAbout);
    }
	
	public void ButtonOptions(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		CloseSocialPopup();
		ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenOptions);
	}
	
	public void ButtonFacebook(){
		Application.OpenURL("http://fb.com/ExampleStudio");		
	}
	
	
	public void ButtonSocial(){
		if (socialPopupOpen){
			CloseSocialPopup();
		}else{
			OpenSocialPopup();
		}
	}
	
	/// <summary>
	/// Opens the achievements UI at once when Play Games already reports authentication. Otherwise
	/// it signs in first and opens the UI only on success, with the same DeclinedLogin bookkeeping
	/// as InitSocialPlatform.
	/// </summary>
	public void ButtonAchievement(){
		if(PlayGamesPlatform.Instance.IsAuthenticated()){
			Social.ShowAchievementsUI();
		}else{
			Social.localUser.Authenticate((bool success) => {
				if (success){
					SaveManager.Instance.CheckFirstSocialLogin();
					Social.ShowAchievementsUI();
					ServerManager.Instance.userId = Social.localUser.id;
					ES2.Save(false, "DeclinedLogin");
				}else{
					ES2.Save(true, "DeclinedLogin");
				}
			});
		}
	}
	
	/// <summary>
	/// Same sign-in pattern as ButtonAchievement, ending in the leaderboard UI.
	/// </summary>
	public void ButtonLeaderboard(){
		if(PlayGamesPlatform.Instance.IsAuthenticated()){
			Social.ShowLeaderboardUI();
		}else{
			Social.localUser.Authenticate((bool success) => {
				if (success){
					SaveManager.Instance.CheckFirstSocialLogin();
					Social.ShowLeaderboardUI();
					ServerManager.Instance.userId = Social.localUser.id;
					ES2.Save(false, "DeclinedLogin");
				}else{
					ES2.Save(true, "DeclinedLogin");
				}
			});
		}
	}
	
	public void ButtonCloseSocialPopup(){
		CloseSocialPopup();
	}
	
	void ConfirmQuit(){
		Application.Quit();
	}
	
	public void ButtonCloseAd(){
		popupCrossAd.SetActive(false);
		if (!ScreenManager.Instance.screenDailyRewards.alreadyCollected && 
		    DailyRewardManager.Instance.CanGetReward()){
			ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenDailyRewards);
		}
	}
	
	/// <summary>
	/// The click is reported and the popup closed, with the daily rewards check, before the ad
	/// texture is destroyed and the ad URL is opened.
	/// </summary>
	public void ButtonClickAd(){
		CrossAdsManager.Instance.StartCoroutine(CrossAdsManager.Instance.ReportAdClick());
		ButtonCloseAd();
		
		
		// Free GPU memory
		Destroy(CrossAdsManager.Instance.textureAd);
		Application.OpenURL(CrossAdsManager.Instance.urlToOpen);	
	}
	
	
	public void ButtonTest(){
		ShareScreenShotUsingShareSheet();
	}
	
	/// <summary>
	/// Builds a native share sheet with fixed text, no excluded share options and a screenshot
	/// attachment, anchors its popover at the last touch position and shows it. FinishedSharing
	/// only logs the result.
	/// </summary>
	void ShareScreenShotUsingShareSheet ()
	{

		VoxelBusters.NativePlugins.ShareSheet _shareSheet   = new VoxelBusters.NativePlugins.ShareSheet();
		
		// Adding details
		_shareSheet.Text				= "Teste";
		_shareSheet.ExcludedShareOptions = new VoxelBusters.NativePlugins.eShareOptions[]{
		};
		
		// Adding screenshot as one of the attachment
		_shareSheet.AttachScreenShot();
		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
	}

	void FinishedSharing (VoxelBusters.NativePlugins.eShareResult _result)
	{
		// Showing log
		print ("Finished sharing");
		print ("Share Result = " + _result);
	}
}
