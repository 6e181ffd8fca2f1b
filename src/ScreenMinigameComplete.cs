/*
 * Shows the results panel after an event minigame run. Set fills score, best score, earned coins
 * and four prize slots from EventManager.currentMinigame and reports the best score. Show resets
 * panel positions and animates in, and EndShow counts the play and may show an interstitial.
 * Buttons restart the run, overlay customization, share a screenshot, open the minigame
 * leaderboard or return to the events screen behind a fade. ButtonShare hides this screen and the
 * minigame bar before sharing, and EndScreenshot brings them back.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public partial class ScreenMinigameComplete : MonoBehaviour, IScreen {
	public UISprite spriteBackgroundMask;
	public Transform content;
	public GameObject newRecordObject;
	public UILabel labelNewRecord, labelScore, labelBestScore, labelEarnedCoins;
	public Transform[] prizesContent;
	public Transform[] prizesCompleted;
	public UILabel[] labelsPrizeCoinsValue;
	public UILabel[] labelsPrizeScores;
	
	public Transform solutionContent;
	public Transform skinContent;
	public Transform buttonCustomize;
	public Transform solutionsTopMenu;
	public UILabel labelSolutions;
	public Transform shareTransform;
	public Transform earnedCoins;
	public ParticleSystem particleCoinsBurst;
	public GameObject[] spritesSocial;
	public bool started = false;
	bool receivedPrizeNow = false;
	public bool stopSound = false;
	
	/// <summary>
	/// The share panel is moved before the frame wait and the rest happens after it. The prize coin
	/// labels read the static EventManager.prizeCoinsValues, which needs at least two entries.
	/// </summary>
	IEnumerator Start(){
		shareTransform.SetLocalPositionY(-352);
		yield return new WaitForEndOfFrame();
		spritesSocial[0].SetActive(false);
		spritesSocial[1].SetActive(true);
		gameObject.SetActive(false);
		started = true;
		ResetPrizes();
		labelsPrizeCoinsValue[0].text = EventManager.prizeCoinsValues[0].ToString();
		labelsPrizeCoinsValue[1].text = EventManager.prizeCoinsValues[1].ToString();
	}
	
	void ResetPrizes(){
		// Assumes four entries in each prize array; completed markers start hidden with an x scale
		// of 0.
		for (int i = 0; i < 4; i++){
			prizesContent[i].SetScale(1f);
			prizesCompleted[i].localScale = new Vector3(0,1,1);
			prizesCompleted[i].gameObject.SetActive(false);
		}
	}	
	
	/// <summary>
	/// The minigame has paid its coins during the run; this only shows them.
	/// </summary>
	public void Set(int earnedCoins, int score, int bestScore){
		labelEarnedCoins.text = string.Format(Localization.Get("ReceivedCoins"), earnedCoins.ToString());
		labelScore.text = score.ToString();
		labelBestScore.text = bestScore.ToString();
		ScreenManager.Instance.screenEvents.UpdateHighscore(EventManager.Instance.currentMinigame.id);
        newRecordObject.SetActive(EventManager.Instance.currentMinigame.newRecord);
		if (EventManager.Instance.currentMinigame.newRecord){
			labelNewRecord.text = bestScore.ToString();
		}
		SaveManager.Instance.ReportScoreMinigame(bestScore, EventManager.Instance.currentMinigame.id);
		// There are four UI slots but three prize scores. Mathf.Clamp maps slot 3 onto index 2,
		// for example Clamp(3, 0, 2) = 2, so slots 2 and 3 show prizeScores[2] and both follow
		// prizesReceived[2].
		for (int i = 0; i < 4; i++){
			labelsPrizeScores[i].text = EventManager.Instance.currentMinigame.prizeScores[Mathf.Clamp(i, 0, 2)].ToString();
		}
		
		for (int i = 0; i < 4; i++){
			if (EventManager.Instance.currentMinigame.prizesReceived[Mathf.Clamp(i, 0, 2)]){
				prizesContent[i].gameObject.SetActive(false);
				prizesContent[i].localScale = new Vector2(0,1);
				prizesCompleted[i].gameObject.SetActive(true);
				prizesCompleted[i].SetScale(1);
			}else{
				prizesCompleted[i].gameObject.SetActive(false);
				prizesCompleted[i].localScale = new Vector2(0,1);
				prizesContent[i].gameObject.SetActive(true);
				prizesContent[i].SetScale(1);
			}
		}
		
		// Slots 2 and 3 are alternatives for the third prize. While it is unreceived, slot 3's
		// parent is shown if the skin is already unlocked, and slot 2's parent otherwise. Once it
		// is received, both parents keep their previous active state.
		if (!EventManager.Instance.currentMinigame.prizesReceived[2]){
			if (EventManager.Instance.currentMinigame.skinAlreadyUnlocked){ // Ja tem a skin
				prizesContent[2].parent.gameObject.SetActive(false);
				prizesContent[3].parent.gameObject.SetActive(true);
			}else{ // Ainda nao tem a skin
				prizesContent[2].parent.gameObject.SetActive(true);
				prizesContent[3].parent.gameObject.SetActive(false);
			}
		}
	}

	void AnimateProgressBar(){
	}
	
	void PlayVictorySound(){
	}
	
	public void Show(){
		// Start positions for the open animation's pieces, reset on every show.
		content.SetLocalPositionY(380);
		earnedCoins.SetLocalPositionX(-480);
		shareTransform.SetLocalPositionY(-352);
		gameObject.SetActive(true);
		AnimateOpen();
	}
	
	public void Hide(){
		AnimateHide();	
	}
	
	public void Back(){
		ButtonMenu();
	}
	
	void EndShow(){
		// With ads enabled and an interstitial ready, every even qtyPlays shows it and resets the
		// count to 0. If receivedPrizeNow is set, the count steps back by one so the next run
		// lands on an even value. Example: 1 to 2 with a prize goes back to 1; the next run
		// reaches 2 with no prize, shows the ad and sets the count to 0. With no interstitial
		// ready, one is loaded and the count is kept.
		EventManager.Instance.qtyPlays++;
		StartCoroutine(CheckPrizes());
		
		if (!SaveManager.Instance.adsDisabled) {
			if(AdsManager.Instance.HasInterstitial()){
				if (EventManager.Instance.qtyPlays % 2 == 0){
					if (receivedPrizeNow == false){
						EventManager.Instance.qtyPlays = 0;
						AdsManager.Instance.ShowInterstitial();
					}else{
						EventManager.Instance.qtyPlays--;
					}
				}				
			}else{
				AdsManager.Instance.LoadInterstitial();
			}
		}
		ScreenManager.Instance.Animating = false;
	}
	
	void EndHide(){
		ScreenManager.Instance.Animating = false;
		gameObject.SetActive(false);
	}
	
	public void ButtonRestart(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		ScreenManager.Instance.Hide(this);
		EventManager.Instance.currentMinigame.Restart();
	}
	
	public void ButtonCustomize(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		stopSound = true;
		ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenCustomize);
	}
	
	public void ButtonShare(){
		if (ScreenManager.Instance.Animating){
			return;
		}

		// Hides this screen, clears the background mask and hides the minigame bar, then prepares
		// minigameShare with bestScore and starts sharing; EndScreenshot undoes these steps.
		gameObject.SetActive(false);
		spriteBackgroundMask.alpha = 0;
		ScreenManager.Instance.screenMinigame.gameObject.SetActive(false);
		EventManager.Instance.currentMinigame.minigameShare.SetScreen(EventManager.Instance.currentMinigame.bestScore);
		GeneralSharing.Instance.OnMediaSharingClick(GeneralSharing.ShareType.CompletedMinigame);
	}
	
	public void ButtonMenu(){
		if (ScreenManager.Instance.Animating){
			return;
		}	
		// Same fade as ScreenMinigame.ButtonBack, except the fade-out lasts 0.2 s and starts at
		// 0.4 s, and Stop is not called.
		ScreenManager.Instance.screenEvents.spriteFadeMinigame.DOFade(1f, 0.2f).OnComplete(()=>{
			EventManager.Instance.currentMinigame.Close();
		});
		ScreenManager.Instance.screenEvents.spriteFadeMinigame.DOFade(0, 0.2f).SetDelay(0.4f);
		Invoke("ShowScreenEvents", 0.2f);
		ScreenManager.Instance.Hide(this);	
		ScreenManager.Instance.googleAnalytics.LogScreen("Menu");
	}
	
	void ShowScreenEvents(){
		ScreenManager.Instance.Show(ScreenManager.Instance.screenEvents);
	}
	
	public void ButtonLeaderboard(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		
		// Opens the board matching the current minigame's id, signing in first if needed, with the
		// same DeclinedLogin bookkeeping as the main menu.
		if(PlayGamesPlatform.Instance.IsAuthenticated()){
			PlayGamesPlatform.Instance.ShowLeaderboardUI(SaveManager.Instance.GetLeaderboardId(EventManager.Instance.currentMinigame.id));
		}else{
			Social.localUser.Authenticate ((bool success) => {
				if (success){
					SaveManager.Instance.CheckFirstSocialLogin();
					PlayGamesPlatform.Instance.ShowLeaderboardUI(SaveManager.Instance.GetLeaderboardId(EventManager.Instance.currentMinigame.id));
					ServerManager.Instance.userId = Social.localUser.id;
					ES2.Save(false, "DeclinedLogin");
				}else{
					ES2.Save(true, "DeclinedLogin");
				}
			});
		}
	}
	
	public void EndScreenshot(){
		print("End Screenshot");
		spriteBackgroundMask.alpha = 1;
		EventManager.Instance.currentMinigame.minigameShare.gameObject.SetActive(false);
		gameObject.SetActive(true);
		ScreenManager.Instance.screenMinigame.gameObject.SetActive(true);
	}
}
