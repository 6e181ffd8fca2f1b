/*
 * Drives the chapter selection screen that ScreenManager shows and hides through IScreen. Start
 * runs one frame late: it fills the chapters and watch-video text, moves the content down, then
 * deactivates the object and sets started. Show refreshes each chapter's completed stages and
 * subscribes to the centering callback, and Hide removes it again. ButtonWorkshop uses the
 * recorded centered object, so a tap on a chapter that is not centered only scrolls to it. Every
 * button handler except ButtonWatchVideo does nothing while ScreenManager.Instance.Animating is
 * true.
 */
using DG.Tweening;
using UnityEngine;

public partial class ScreenChapterSelect : MonoBehaviour, IScreen
{
	public Transform content;

	public UILabel labelCoins;

	public ButtonChapter[] buttonsChapter;

	public Transform topMenu;

	public UISprite backgroundSprite;

	public Color originalColorBackground;

	public Transform panelTransform;

	public Transform gridTransform;

	public UICenterOnChild centerOnChild;

	public bool started;

	public UILabel labelWatchVideo;

	private Transform lastCenteredObject;

	private bool open1Time;

	private GameObject centeredObject;

	public ButtonChapter currentButton;

	public bool goToWorkshop;

	private System.Collections.IEnumerator Start()
	{
		// Waiting for the end of the first frame runs this setup after the other objects' Start
		// methods, before the screen hides itself.
		yield return new WaitForEndOfFrame();
		labelWatchVideo.text = string.Format(Localization.Get("WatchVideoLevelCompleted"), StoreManager.watchVideoReward);
		for (int i = 0; i < buttonsChapter.Length; i++)
		{
			buttonsChapter[i].SetChapter();
		}
		SaveManager.Instance.UpdateQtyStagesCompleted();
		// The content sits 770 units lower until AnimateOpen is called from Show.
		content.SetLocalPositionY(-770f);
		gameObject.SetActive(false);
		started = true;
	}

	public void UpdateChapterNames()
	{
		for (int i = 0; i < buttonsChapter.Length; i++)
		{
			buttonsChapter[i].SetChapterNameAndTitle();
		}
	}

	public void Show()
	{
		// Show restores this color because ChangeBackgroundColor overwrites it with the chosen
		// chapter's button color.
		backgroundSprite.color = originalColorBackground;
		for (int i = 0; i < buttonsChapter.Length; i++)
		{
			buttonsChapter[i].UpdateCompletedStages();
		}
		gameObject.SetActive(true);
		topMenu.SetLocalPositionY(200f);
		// Hide removes this handler, so each Show and Hide pair adds it only once.
		centerOnChild.onCenter += OnCenterOnChild;
		AnimateOpen();
	}

	public void Hide()
	{
		centerOnChild.onCenter -= OnCenterOnChild;
		// Returning to stage select deactivates the screen at once, with no hide animation and no
		// EndHide.
		if (ScreenManager.Instance.lastScreen == ScreenManager.Instance.screenStageSelect)
		{
			gameObject.SetActive(false);
		}
		else
		{
			AnimateHide();
		}
	}

	public void Back()
	{
		if (!ScreenManager.Instance.Animating)
		{
			ButtonBack();
		}
	}

	private void EndButtonScale()
	{
		// Does nothing if no chapter button has been chosen.
		if (currentButton != null)
		{
			// Puts the button back under the grid and tells NGUI its parent changed, then fades
			// its shadow alpha to 0.5 over 0.3 seconds.
			currentButton.transform.parent = gridTransform;
			NGUITools.MarkParentAsChanged(currentButton.gameObject);
			DOTween.ToAlpha(() => currentButton.shadow.color, x => currentButton.shadow.color = x, 0.5f, 0.3f);
		}
	}

	private void EndShow()
	{
		// The centering spring and component turn on only once the open animation has finished.
		centerOnChild.springStrength = 5f;
		centerOnChild.enabled = true;
		ScreenManager.Instance.Animating = false;
	}

	private void EndHide()
	{
		gameObject.SetActive(false);
		ScreenManager.Instance.Animating = false;
	}

	private void RemoveButtonFromPanel()
	{
	}

	private void OnCenterOnChild(GameObject centeredObject)
	{
		this.centeredObject = centeredObject;
	}

	private void ChangeBackgroundColor()
	{
		ScreenManager.Instance.Hide(this);
		// Both this background and the stage select background take the chosen chapter button's
		// color before stage select is shown.
		backgroundSprite.color = currentButton.spriteButton.color;
		ScreenManager.Instance.screenStageSelect.SetBackground(currentButton.spriteButton.color);
		ScreenManager.Instance.Animating = false;
		ScreenManager.Instance.Show(ScreenManager.Instance.screenStageSelect);
	}

	public void ButtonWorkshop()
	{
		if (!ScreenManager.Instance.Animating)
		{
			// centeredObject is set only by OnCenterOnChild, so this comparison needs at least one
			// centering event since Show subscribed.
			if (UIButton.current.transform.parent != centeredObject.transform)
			{
				centerOnChild.CenterOn(UIButton.current.transform.parent);
				return;
			}
			// Flags and resets the workshop as opened from chapter select, not from the main menu,
			// before showing it.
			goToWorkshop = true;
			ScreenManager.Instance.screenWorkshop.fromChapterSelect = true;
			ScreenManager.Instance.screenWorkshop.fromMainMenu = false;
			ScreenManager.Instance.screenWorkshop.ResetWorkshopScreen();
			ScreenManager.Instance.Show(ScreenManager.Instance.screenWorkshop);
		}
	}

	public void ButtonShop()
	{
		if (!ScreenManager.Instance.Animating)
		{
			ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenShop);
		}
	}

	public void ButtonBack()
	{
		if (!ScreenManager.Instance.Animating)
		{
			ScreenManager.Instance.Show(ScreenManager.Instance.screenMainMenu);
		}
	}

	public void ButtonWatchVideo()
	{
		if (AdsManager.Instance.HasRewardedVideo())
		{
			AdsManager.Instance.rewardType = Rewards.RewardType.Reward;
			AdsManager.Instance.ShowRewardedVideo();
		}
		else
		{
			PopupDalrimex.Instance.ShowPopupOk("NoVideosAvailable");
			AdsManager.Instance.LoadRewardedVideo();
		}
	}
}
