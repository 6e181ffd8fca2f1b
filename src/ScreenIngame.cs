/*
 * Runs the in-game overlay: the top bar, the tutorial hand, the likes panel, the solution and
 * buy-solution popups, and theme colours. Awake picks the "other" theme assets once from
 * StageManager.currentTheme, and MakeThemeChanges later switches between those and the normal set.
 * Start parks the panels at their starting offsets and then hides the screen. Show and Hide swap
 * between the menu and gameplay music, each resuming its track where it last stopped, and then
 * animate the screen in or out. Back, ButtonBack and ButtonRestart do nothing while
 * ScreenManager.Animating is set, and Back closes any open popup before it leaves the stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class ScreenIngame : MonoBehaviour, IScreen
{
	[Header("Banner")]
	
	public GameObject devContent;

	public UISprite spriteTutorialHand;
	public Transform handTransform;
	public UILabel labelTutorial;

	public UISprite spriteTitleBackground;
	public UISprite spriteTitleHeight;

	public UIButton buttonBack;
	public UIButton buttonRestart;

	[Header("Solution")]

	public Transform popupAskSolutionObjects;
	public Transform popupAskSolution;
	public Transform solutionObjects;
	public Transform npc;
	public UISprite spriteBackgroundMask;
	public UISprite spriteShadow;
	public Transform popupNeedHelp;
	/// <summary>
	/// Recorded in Start before the NPC is moved off-screen to y = -100, so the NPC's layout
	/// position can be restored later.
	/// </summary>
	private Vector3 npcStartPosition;
	public Transform arrow;
	public Transform wrong;

	public GameObject labelNeedHelp;
	public BoxCollider colliderHelpButton;
	public Transform topMenu;

	[Header("Buy Solution")]
	
	public UILabel[] labelsPrices;
	public UILabel[] labelsQtys;
	public UILabel labelQtySolution;

	public Transform solutionsTopMenu;

	public UISprite spriteBackgroundMask2;
	public Transform popupBuySolution;

	[Header("Code and Stage")]
	public UILabel labelStage;
	public UILabel labelCode;
	public GameObject labelsCode;

	[HideInInspector]
	public bool started;

	[Header("Likes")]

	public Transform likesDislikes;
	public UILabel labelLikes;
	public UILabel labelDislike;

	public UISprite spriteBackgroundLikes;

	public Color colorBackgroundLikesNormal;
	public Color colorBackgroundLikesNight;
	public Color colorBackgroundLikesHalloween;
	public Color colorBackgroundLikesChristimas;
	/// <summary>
	/// Filled only in Awake from the theme-specific colour; for the Normal theme it keeps its
	/// default value.
	/// </summary>
	private Color colorBackgroundLikesOther;

	public GameObject normalEinstein;
	public GameObject nightEinstein;
	public GameObject halloweenEinstein;
	public GameObject christmasEinstein;
	/// <summary>
	/// Left unassigned for the Normal theme, because the Awake switch has no assignments in that
	/// case.
	/// </summary>
	private GameObject otherEinstein;

	public Color colorShadowNormal;
	public Color colorShadowNight;
	public Color colorShadowHalloween;
	public Color colorShadowChristmas;
	private Color colorShadowOther;

	public UISprite spriteDialog;
	public UISprite spriteDialogBack;
	public Color colorDialogNormal;
	[HideInInspector]
	public Color colorDialogOther;
	public Color colorDialogNight;
	public Color colorDialogHalloween;
	public Color colorDialogChristmas;

	[HideInInspector]
	public Color colorLabelHelpOther;
	public Color colorLabelHelpNight;
	public Color colorLabelHelpHalloween;
	public Color colorLabelHelpChristmas;
	public UILabel lblNeedHelp;

	public UISprite spriteConfirmReturn;

	public Transform buttonChangeTheme;

	private bool tutorialEnabled;
	/// <summary>
	/// Counts back presses inside the confirmation window: 0 means the next press only shows the
	/// warning, and 1 means the next press leaves.
	/// </summary>
	public int qtyBack;
	private bool startSolution;
	/// <summary>
	/// Starts at -1, and ResetSolution sets it back to -1 before it calls NextSolution.
	/// </summary>
	public int indexSolution = -1;

	private void Awake()
	{
		// Copies one theme's Einstein object and colours into the shared "Other" fields, so
		// MakeThemeChanges only has to choose between normal and other.
		switch (StageManager.Instance.currentTheme) 
		{
		case StageManager.Themes.Normal:
			break;
		
		case StageManager.Themes.Night:
			otherEinstein = nightEinstein;
			colorShadowOther = colorShadowNight;
			colorDialogOther = colorDialogNight;
			colorLabelHelpOther = colorLabelHelpNight;
			colorBackgroundLikesOther = colorBackgroundLikesNight;
			break;
		
		case StageManager.Themes.Halloween:
			otherEinstein = halloweenEinstein;
			colorShadowOther = colorShadowHalloween;
			colorDialogOther = colorDialogHalloween;
			colorLabelHelpOther = colorLabelHelpHalloween;
			colorBackgroundLikesOther = colorBackgroundLikesHalloween;
			break;
		
		case StageManager.Themes.Christmas:
			otherEinstein = christmasEinstein;
			colorShadowOther = colorShadowChristmas;
			colorDialogOther = colorDialogChristmas;
			colorLabelHelpOther = colorLabelHelpChristmas;
			colorBackgroundLikesOther = colorBackgroundLikesChristimas;
			break;
		}
	}

	private IEnumerator Start()
	{	
		// Waiting until the end of the first frame lets the layout settle before the start
		// positions are read and overridden.
		yield return new WaitForEndOfFrame();

		spriteTutorialHand.alpha = 0f;

		// Must be read before the SetLocalPositionY call on npc below, or the stored position
		// would be the hidden one.
		npcStartPosition = npc.localPosition;
		spriteShadow.alpha = 0f;
		solutionsTopMenu.SetLocalPositionY(400);
		npc.SetLocalPositionY(-100);
		popupNeedHelp.SetLocalPositionY(-86);
		spriteBackgroundMask2.alpha = 0f;
		likesDislikes.SetLocalPositionY(152);
		topMenu.SetLocalPositionY(100);
		
		buttonChangeTheme.SetLocalPositionX(30);

		SetQtys();

		// The screen stays visible after startup only in test mode. The statements after
		// SetActive(false) still run in this same step, so started is always set.
		if(GameManager.Instance.testMode == false)
			gameObject.SetActive(false);

		started = true;
	}

	public void SetTitle()
	{
		if(GameManager.Instance.currentStageType == GameManager.StageType.Normal)
		{
			labelsCode.SetActive(false);
			// Chapter and stage indices are zero-based and shown one-based; for example,
			// chapterIndex 0 and currentStage 2 give "1-3".
			labelStage.text = (ScreenManager.Instance.screenChapterSelect.currentButton.chapterIndex + 1) + "-" + (ScreenManager.Instance.screenStageSelect.currentStage + 1);
			labelStage.enabled = true;
		}
		else
		{
			labelStage.enabled = false;
			labelCode.text = StageManager.Instance.currentStageOriginal.shareCode;
			labelsCode.SetActive(true);
		}
	}

	void CallShowHand()
	{
		// Invoke looks the method up by name after 0.4 seconds, so renaming ShowHand breaks this
		// call silently.
		Invoke("ShowHand", 0.4f);
	}

	public void Show()
	{
		if (SaveManager.Instance.Music)
		{
			// Saves how far the menu track had played, so that Hide can resume it from the same
			// point.
			if (SoundManager.GetCurrentAudioSource() != null)
			{
				AudioFiles.Instance.musicMenuTime = SoundManager.GetCurrentAudioSource().time;
			}
			// Uses a 2-second crossfade for this switch only, then drops back to 0.05 seconds so
			// that later Play calls switch almost at once.
			SoundManager.SetCrossDuration (2);
			SoundManager.Play(AudioFiles.Instance.musicGameplayLoop, true, null);
			SoundManager.GetCurrentAudioSource().time = AudioFiles.Instance.musicGameplayTime;
			SoundManager.SetCrossDuration (0.05f);
		}
		

		ResetScreen();
		KillTutorialHand();

		// Like and dislike counts come from the server copy of the stage, so they are set only for
		// shared stages and not for campaign or own stages.
		if(GameManager.Instance.currentStageType != GameManager.StageType.Normal && GameManager.Instance.currentStageType != GameManager.StageType.My)
		{
			labelLikes.text = StageManager.Instance.currentStageOriginal.likes.ToString();
			labelDislike.text = StageManager.Instance.currentStageOriginal.dislikes.ToString();
		}

		if(GameManager.Instance.currentStageType == GameManager.StageType.Normal)
		{
			// Stage id 1 of the campaign is the tutorial, so the hand and its label are shown
			// there.
			if(StageManager.Instance.currentStage.id == 1)
			{
				ShowHand();
				labelTutorial.DOFade(1f, 0.3f).SetId("fadeLabel");
			}

			// The back and restart buttons take their colours from the chapter button that was
			// picked, so the bar matches that chapter; workshop stages use the workshop's back
			// button colours instead.
			Color colorRibbon = ScreenManager.Instance.screenChapterSelect.currentButton.colorHeight;
			buttonBack.defaultColor = colorRibbon;
			buttonBack.hover = colorRibbon;
			buttonBack.pressed = ScreenManager.Instance.screenChapterSelect.currentButton.colorHeightDark;

			buttonRestart.defaultColor = colorRibbon;
			buttonRestart.hover = colorRibbon;
			buttonRestart.pressed = ScreenManager.Instance.screenChapterSelect.currentButton.colorHeightDark;

			spriteTitleBackground.color = ScreenManager.Instance.screenChapterSelect.currentButton.spriteRibbon.color;
			spriteTitleHeight.color = colorRibbon;

		}
		else
		{
			Color colorRibbon = ScreenManager.Instance.screenWorkshop.uibuttonBack.defaultColor;
			buttonBack.defaultColor = colorRibbon;
			buttonBack.hover = colorRibbon;
			buttonBack.pressed = ScreenManager.Instance.screenWorkshop.uibuttonBack.pressed;

			buttonRestart.defaultColor = colorRibbon;
			buttonRestart.hover = colorRibbon;
			buttonRestart.pressed = ScreenManager.Instance.screenWorkshop.uibuttonBack.pressed;

			spriteTitleBackground.color = ScreenManager.Instance.screenWorkshop.spriteTitle.color;
			spriteTitleHeight.color = ScreenManager.Instance.screenWorkshop.spriteTitleHeight.color;
		}

		// Activation comes after all the labels and colours are set, and AnimateOpen runs last on
		// the active object.
		gameObject.SetActive(true);
		GameManager.Instance.Playing = true;
		AnimateOpen();
	}
	
	public void Hide()
	{
		if (SaveManager.Instance.Music)
		{
			if (SoundManager.GetCurrentAudioSource() != null)
			{
				// Mirrors Show: stores the gameplay position before the menu loop resumes at its
				// saved time.
				AudioFiles.Instance.musicGameplayTime = SoundManager.GetCurrentAudioSource().time;
			}
			SoundManager.SetCrossDuration (2);
			SoundManager.Play(AudioFiles.Instance.musicMenuLoop, true, null);
			SoundManager.GetCurrentAudioSource().time = AudioFiles.Instance.musicMenuTime;
			SoundManager.SetCrossDuration (0.05f);
		}

		AnimateHide();
	}

	public void Back()
	{
		if(!ScreenManager.Instance.Animating)
		{
			// Close order: the buy popup first, then the ask-solution popup, and only then the
			// stage itself.
			if(popupBuySolution.gameObject.activeSelf)
			{
				ButtonBackBuySolution();
				return;
			}
			
			if(popupAskSolutionObjects.gameObject.activeSelf == true)
			{
				ButtonNoThanks();
				return;
			}

			ButtonBackConfirmation();
		}
	}

	private void ButtonBackConfirmation()
	{
		// Once the player has stepped on at least one empty floor tile, leaving needs two presses.
		// With no such steps, the first press leaves.
		if (GameManager.Instance.qtyEmptyFloorStepped >= 1)
		{
			if (qtyBack == 0)
			{
				// The first press fades the warning in to 0.5 over 0.2 seconds.
				// FadeOutConfirmReturn then holds it for 1.9 seconds and fades it out over 0.1
				// seconds, and EndFadeOut clears qtyBack. This gives a window of about 2.2 seconds
				// for the second press.
				spriteConfirmReturn.DOFade(0.5f, 0.2f).OnComplete(FadeOutConfirmReturn);
				++qtyBack;
			}
			else
			{
				ButtonBack();
				spriteConfirmReturn.DOFade(0, 0.1f);
			}
		}
		else
		{
			ButtonBack();
		}
	}

	private void FadeOutConfirmReturn()
	{
		spriteConfirmReturn.DOFade(0, 0.1f).SetDelay(1.9f).OnComplete(EndFadeOut);
	}

	private void EndFadeOut()
	{
		qtyBack = 0;
	}
	
	private void EndShow()
	{
		ScreenManager.Instance.Animating = false;
	}
	
	private void EndHide()
	{
		ScreenManager.Instance.Animating = false;
		gameObject.SetActive(false);
	}

	public void ButtonBack() 
	{	
		if(!ScreenManager.Instance.Animating)
			ConfirmBack();
	}

	public void ConfirmBack() 
	{	
		// Clears the play and solution flags before the destination screen is shown, so no stage
		// state carries over.
		GameManager.Instance.checkMove = false;
		GameManager.Instance.Playing = false;
		GameManager.Instance.solutionActive = false;
		StageManager.Instance.ClearSnowPartile();

		StageManager.Instance.qtyRestart = 0;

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
		
		// Leaving a random run resets its completed-stage counter; no other stage type changes
		// saved counters here.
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

	public void ButtonRestart() 
	{
		if(!ScreenManager.Instance.Animating)
		{
			ResetSolution();

			// The reload coroutine runs on StageManager instead of on this screen, so it is tied
			// to StageManager's object and not to this one.
			StageManager.Instance.AnimateHideStage();

			DelayRestart();

			StageManager.Instance.SetLoadStageSpriteColor();
			ScreenManager.Instance.spriteLoadStage.DOFade(1f, 0.2f);
		}
	}

	private void DelayRestart()
	{
		StageManager.Instance.StartCoroutine(StageManager.Instance.LoadStageDelay(StageManager.Instance.currentStageOriginal, false));
	}

	public void ButtonDev() 
	{	
		devContent.SetActive(!devContent.activeSelf);
	}

	private void EndOpenPopup()
	{
		ScreenManager.Instance.Animating = false;
	}

	private void ResetSolution()
	{
		// Runs only while the solution's arrow or wrong-move marker is showing; otherwise the
		// restart leaves the solution state alone.
		if(wrong.gameObject.activeSelf || arrow.gameObject.activeSelf)
		{
			indexSolution = -1;
			wrong.gameObject.SetActive(false);
			NextSolution();
			GameManager.Instance.solutionActive = true;

		}
	}

	public void SetPrices()
	{
		for(int i = 0; i < labelsPrices.Length; ++i)
		{
			// Each price label i matches the store item whose id ends in i, so the label array
			// order must match the store ids.
			var item = Unibiller.GetPurchasableItemById("com.fennotix.mrsquare.solutions" + i);
			var price = item.localizedPriceString;
			
			// An empty localized price keeps the label's existing text.
			if(!string.IsNullOrEmpty(price))
				labelsPrices[i].text = price;
		}
	}

	public void SetQtys()
	{
		for(int i = 0; i < labelsQtys.Length; ++i)
		{
			// StoreManager.qtySolutions must have at least as many entries as there are labels.
			labelsQtys[i].text = StoreManager.qtySolutions[i].ToString();
		}
	}
	
	public void UpdateSolutionLabels()
	{
		labelQtySolution.text = SaveManager.Instance.Solutions.ToString();
	}
	
	// =================================================================== //

	/* Buy Solution */
	
	public void ButtonBuySolution()
	{
		// The item suffix is the character at index 11 of the clicked button's parent name, so
		// that name must be at least 12 characters long.
		StoreManager.Instance.BuyItem("solutions" + UIButton.current.transform.parent.name[11]);
	}

	private void EndShowBuySolution()
	{
		ScreenManager.Instance.Animating = false;
	}
	
	private void EndhideBuySolution()
	{
		ScreenManager.Instance.Animating = false;
		popupBuySolution.gameObject.SetActive(false);
	}
	
	public void ButtonHalloween()
	{
		StageManager.Instance.otherThemeActive = !StageManager.Instance.otherThemeActive;
		
		// Saves the new toggle under a key made from SaveManager.otherModeActive plus "Active",
		// then re-themes through StageManager.
		ES2.Save(StageManager.Instance.otherThemeActive, SaveManager.Instance.otherModeActive + "Active");
		
		StageManager.Instance.ChangeTheme();
	}
	
	public void MakeThemeChanges()
	{
		//Change the colors
		float currentAlpha = spriteShadow.alpha;
		if(StageManager.Instance.otherThemeActive)
		{
			spriteBackgroundLikes.color = colorBackgroundLikesOther;
			spriteShadow.color = colorShadowOther;
			spriteDialog.color = colorDialogOther;
			spriteDialogBack.color = colorDialogOther;
			lblNeedHelp.color = colorLabelHelpOther;
		}
		else
		{
			spriteBackgroundLikes.color = colorBackgroundLikesNormal;
			spriteShadow.color = colorShadowNormal;
			spriteDialog.color = colorDialogNormal;
			spriteDialogBack.color = colorDialogNormal;
			lblNeedHelp.color = Color.white;
		}
		spriteShadow.alpha = currentAlpha;
		
		//Change einstein
		normalEinstein.SetActive(!StageManager.Instance.otherThemeActive);
		// Exactly one Einstein object is active, and which one follows the theme toggle.
		otherEinstein.SetActive(StageManager.Instance.otherThemeActive);
	}
}
