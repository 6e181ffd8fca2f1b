/*
 * Runs the end-of-stage screen: it moves on to the next stage, returns to the menu, restarts,
 * opens the customize screen, votes on the stage, or shares a screenshot. Start records the skin
 * position, parks the video panel and hides the screen. Navigation routes by
 * GameManager.currentStageType, starting stage loads through StageManager coroutines behind the
 * load-stage fade. Votes update the labels before the server answers and are allowed once until
 * VoteFail undoes them. Sharing hides this screen and the in-game screen, and EndScreenshot brings
 * both back.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public partial class ScreenLevelComplete : MonoBehaviour, IScreen
{
	public UISprite spriteBackgroundMask;
	public Transform content;

	public Transform skin;
	private Vector3 skinStartPosition;
	
	public Transform likes;
	public GameObject buttonsVote;
	public GameObject voted;
	public UILabel labelLikes;
	public UILabel labelDislikes;
	public UILabel labelVoted;
	[HideInInspector]
	public Stage stageToVote;
	private int qtyLikes;
	private int qtyDislikes;
	
	public UILabel labelEarnedCoins;
	public UILabel labelWatchVideo;
	public Transform watchVideo;
	public Transform earnedCoins;

	public bool started;
	
	private bool stageAlreadyCompleted;
	public Transform shareMessage;

	public bool stopSound;
	public bool clickedLike;
	private bool like;

	IEnumerator Start()
	{
		watchVideo.SetLocalPositionX(-480);
		// Recorded before the first frame ends, while the skin is still at its layout position.
		skinStartPosition = skin.localPosition;

		yield return new WaitForEndOfFrame();

		// The screen always starts hidden once layout has settled; started tells other code that
		// setup has finished.
		gameObject.SetActive(false);
		started = true;
	}

	void PlayVictorySound()
	{
		// A random pitch between 0.95 and 1.05 keeps repeated victory sounds from sounding the
		// same.
		float pitch = UnityEngine.Random.Range(0.95f, 1.05f);
		SoundManager.PlaySFX("victory", false, 0, float.MaxValue, pitch);
	}
	
	private void Enable()
	{
		gameObject.SetActive(true);
	}
	
	public void Back()
	{
		if(!ScreenManager.Instance.Animating)
		{
			ButtonMenu();
		}
	}

	private void ShowShareMessage()
	{
		// The share message is revealed by restoring its scale.
		shareMessage.localScale = new Vector2(1, 1);
	}

	private void DelayAnimateSkin()
	{
		AnimateSkin();
	}
	
	private void EndHide()
	{
		ScreenManager.Instance.Animating = false;
		gameObject.SetActive(false);
	}
	
	private void ShowSpriteLoadStage()
	{	
		StageManager.Instance.SetLoadStageSpriteColor();
		ScreenManager.Instance.spriteLoadStage.DOFade(1f, 0.2f);
	}

	private void DelayNext()
	{
		switch(GameManager.Instance.currentStageType) 
		{
		case GameManager.StageType.Normal:
			// AdvanceToNextStage reports whether a next stage exists. If it does, that stage loads
			// behind the fade; if not, the player returns to stage select. My and Top10 follow the
			// same pattern with their workshop lists.
			if(ScreenManager.Instance.screenStageSelect.AdvanceToNextStage())
			{
				ShowSpriteLoadStage();
				
				StageManager.Instance.StartCoroutine(StageManager.Instance.LoadStageDelay(ScreenManager.Instance.screenStageSelect.CurrentStage().stage, false));
				
				GameManager.Instance.Playing = true;
			} 
			else
			{
				ScreenManager.Instance.Show(ScreenManager.Instance.screenStageSelect);
			}
			
			break;
		
		case GameManager.StageType.My:
			if(ScreenManager.Instance.screenWorkshop.AdvanceToNextStageMyLevels())
			{
				ShowSpriteLoadStage();
				
				StageManager.Instance.StartCoroutine(StageManager.Instance.LoadStageDelay(ScreenManager.Instance.screenWorkshop.CurrentStageMyLevels(), false));
				
				GameManager.Instance.Playing = true;
			} 
			else
			{
				ScreenManager.Instance.Show(ScreenManager.Instance.screenWorkshop);
			}
			break;
		
		case GameManager.StageType.Top10:
			if(ScreenManager.Instance.screenWorkshop.AdvanceToNextStageTop10())
			{
				ShowSpriteLoadStage();
				
				StageManager.Instance.StartCoroutine(StageManager.Instance.LoadStageDelay(ScreenManager.Instance.screenWorkshop.CurrentStageTop10(), false));
				
				GameManager.Instance.Playing = true;
			} 
			else
			{
				ScreenManager.Instance.Show(ScreenManager.Instance.screenWorkshop);
			}
			break;
		
		case GameManager.StageType.Random:
			// Random stages have no fixed order, so the workshop is asked for a new random stage.
			ScreenManager.Instance.screenWorkshop.LoadRandomStage(true);
			break;

		case GameManager.StageType.Search:
			ScreenManager.Instance.Show(ScreenManager.Instance.screenWorkshop);
			break;
		}
	}

	public void ButtonMenu() 
	{
		if(!ScreenManager.Instance.Animating)
		{
			// Hides this screen before routing; the destinations are the same as the in-game
			// ConfirmBack.
			ScreenManager.Instance.Hide(this);

			StageManager.Instance.qtyRestart = 0;
			GameManager.Instance.solutionActive = false;
			StageManager.Instance.ClearSnowPartile();

			switch(GameManager.Instance.currentStageType) 
			{
			case GameManager.StageType.Normal:
				ScreenManager.Instance.Show(ScreenManager.Instance.screenStageSelect);
				break;
			
			case GameManager.StageType.My:
				ScreenManager.Instance.Show(ScreenManager.Instance.screenWorkshop);
				break;
			
			case GameManager.StageType.Top10:
				ScreenManager.Instance.Show(ScreenManager.Instance.screenWorkshop);
				break;
			
			case GameManager.StageType.Random:
				SaveManager.Instance.qtyRandomCompleted = 0;
				ScreenManager.Instance.Show(ScreenManager.Instance.screenWorkshop);
				break;

			case GameManager.StageType.Search:
				ScreenManager.Instance.Show(ScreenManager.Instance.screenWorkshop);
				break;
			}

			ScreenManager.Instance.googleAnalytics.LogScreen("Menu");
		}
	}

	public void ButtonRestart() 
	{
		if(!ScreenManager.Instance.Animating)
		{
			StageManager.Instance.qtyRestart = 0;
			ScreenManager.Instance.Hide(this);
			
			StageManager.Instance.SetLoadStageSpriteColor();
			ScreenManager.Instance.spriteLoadStage.DOFade(1f, 0.2f);

			// The reload also sets Playing again, because this screen is reached after the stage
			// has ended.
			DelayRestart();
		}
	}
	
	private void DelayRestart()
	{
		StageManager.Instance.StartCoroutine(StageManager.Instance.LoadStageDelay(StageManager.Instance.currentStageOriginal, false));
		GameManager.Instance.Playing = true;
	}
	
	public void ButtonCustomize()
	{
		if(!ScreenManager.Instance.Animating)
		{
			stopSound = true;
			ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenCustomize);
		}
	}
	
	public void ButtonLike()
	{
		// clickedLike allows one vote, like or dislike, until VoteFail clears it.
		if (!clickedLike)
		{
			like = true;

			// Shows the count plus one before the server replies; for example, 7 likes shows 8.
			// The stored qtyLikes stays at 7, so VoteFail can restore it.
			labelLikes.text = (qtyLikes + 1).ToString();
			stageToVote = StageManager.Instance.currentStageOriginal;

			// The request carries the current stage's id, while stageToVote keeps the original
			// stage object.
			InternetChecker.Instance.CheckInternetAndExecuteOnServer("LikeStage", new string[] { StageManager.Instance.currentStage.id.ToString() }, false);
			clickedLike = true;
		}
	}
	
	public void ButtonDislike()
	{
		if (!clickedLike)
		{
			like = false;

			labelDislikes.text = (qtyDislikes + 1).ToString();
			stageToVote = StageManager.Instance.currentStageOriginal;

			InternetChecker.Instance.CheckInternetAndExecuteOnServer("DislikeStage", new string[] { StageManager.Instance.currentStage.id.ToString() }, false);
			clickedLike = true;
		}
	}

	public void VoteFail()
	{
		clickedLike = false;
		// Undoes both optimistic labels from the stored counts and allows voting again.
		labelLikes.text = qtyLikes.ToString();
		labelDislikes.text = qtyDislikes.ToString();
	}

	public void ButtonShare()
	{
		// Both this screen and the in-game screen are hidden while the screenshot is taken, and
		// EndScreenshot brings them back.
		gameObject.SetActive(false);
		ScreenManager.Instance.screenIngame.gameObject.SetActive(false);

		ScreenManager.Instance.screenshotContent.LoadScreenshotStage(StageManager.Instance.currentStageOriginal, GeneralSharing.ShareType.CompletedLevel);
		GeneralSharing.Instance.shareCode = StageManager.Instance.currentStageOriginal.shareCode;
		GeneralSharing.Instance.OnMediaSharingClick(GeneralSharing.ShareType.CompletedLevel);
	}

	public void EndScreenshot()
	{
		ScreenManager.Instance.screenshotContent.DisableQuestionMarks();
		ScreenManager.Instance.screenshotContent.gameObject.SetActive(false);
		gameObject.SetActive(true);
		ScreenManager.Instance.screenIngame.gameObject.SetActive(true);
	}
}
