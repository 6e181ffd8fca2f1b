/*
 * Shows the daily reward screen. Start fills the reward values and day captions from
 * DailyRewardManager. Show marks days before DailyRewardManager.Instance.currentDay as collected,
 * places the day indicator and animates open. Collecting happens once per showing of this
 * component, guarded by alreadyCollected. The doubled reward instead plays a rewarded video tagged
 * DailyReward2x.
 */
using UnityEngine;

public partial class ScreenDailyRewards : MonoBehaviour, IScreen
{
	public UISprite spriteBackgroundMask;

	public Transform content;

	public UILabel[] labelsRewardValues;

	public UILabel[] labelsDays;

	public Transform dayIndicator;

	public Transform[] transformPrizes;

	public Transform[] transformPrizesUnlocked;

	public Transform solutionsTopMenu;

	public Transform solutionContent;

	public UILabel labelSolutions;

	public ParticleSystem particleCoinsBurst;

	public bool alreadyCollected;

	public int vaca = 1;

	private void Start()
	{
		for (int i = 0; i < 5; i++)
		{
			// Each of the five reward values fills two labels, at i and at i + 5.
			labelsRewardValues[i].text = DailyRewardManager.rewardsValue[i].ToString();
			labelsRewardValues[i + 5].text = DailyRewardManager.rewardsValue[i].ToString();
			labelsDays[i].text = string.Format(Localization.Get("Day"), i + 1);
		}
	}

	public void Show()
	{
		content.SetLocalPositionY(520f);
		spriteBackgroundMask.alpha = 0f;
		for (int i = 0; i < 5; i++)
		{
			if (i < DailyRewardManager.Instance.currentDay - 1)
			{
				// A day is drawn as collected by squashing its normal prize to zero width on x and
				// showing the unlocked version. For example, currentDay 3 marks days 1 and 2.
				transformPrizes[i].localScale = new Vector3(0f, 1f, 1f);
				transformPrizesUnlocked[i].localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				transformPrizes[i].localScale = new Vector3(1f, 1f, 1f);
				transformPrizesUnlocked[i].localScale = new Vector3(0f, 1f, 1f);
			}
		}
		// The indicator sits on the prize at index currentDay - 2, limited to the range 0 to 5.
		// For example, currentDay 3 puts it on day 2, and currentDay 1 puts it on day 1.
		dayIndicator.SetLocalPositionX(transformPrizes[Mathf.Clamp(DailyRewardManager.Instance.currentDay - 2, 0, 5)].localPosition.x);
		gameObject.SetActive(true);
		AnimateOpen();
	}

	public void Hide()
	{
		AnimateHide();
	}

	public void Back()
	{
	}

	private void EndHide()
	{
		ScreenManager.Instance.Animating = false;
		gameObject.SetActive(false);
	}

	public void ButtonCollect()
	{
		if (!ScreenManager.Instance.Animating && !alreadyCollected)
		{
			// Setting the flag before GetReward blocks a second collection from this button or
			// from Button2xReward.
			alreadyCollected = true;
			// Passes 1, while the video path asks for the DailyReward2x reward type.
			GetReward(1);
		}
	}

	public void Button2xReward()
	{
		if (!ScreenManager.Instance.Animating && !alreadyCollected)
		{
			if (AdsManager.Instance.HasRewardedVideo())
			{
				AdsManager.Instance.rewardType = Rewards.RewardType.DailyReward2x;
				AdsManager.Instance.ShowRewardedVideo();
			}
			else
			{
				PopupDalrimex.Instance.ShowPopupOk("NoVideosAvailable");
				AdsManager.Instance.LoadRewardedVideo();
			}
		}
	}

	private void HideScreen()
	{
		ScreenManager.Instance.Hide(this);
	}
}
