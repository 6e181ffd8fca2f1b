/*
 * Runs the skin selection screen: a scrolling grid of skin buttons, a preview name and
 * description, and one action button. Awake pools 40 button instances. Start moves the panels
 * aside and hides the screen. The first Show calls CreateScreen, which builds one button per skin
 * ordered by price. Later Shows only re-center on the saved skin. After the open animation,
 * EndShow subscribes OnCenterOnChild. Each centering event then updates the name and description.
 * It also swaps currentButton among select, selected, buy, like and rate. The choice depends on
 * whether the skin is saved, unlocked, purchasable or an achievement skin. Buying goes through a
 * popup and ends in ButtonSelect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ScreenCustomize : MonoBehaviour, IScreen
{
	public Transform content;

	public Transform skinParent;

	public Transform gridTransform;

	public UIGrid grid;

	public UILabel labelCoins;

	public Transform buttonSkin;

	public Transform buttonRandom;

	public UICenterOnChild centerOn;

	public UIScaleOnCenter scaleOnCenter;

	public GameObject lockObject;

	public GameObject buttonSelect;

	public GameObject buttonSelected;

	public GameObject buttonBuy;

	public GameObject buttonLike;

	public GameObject buttonRate;

	/// <summary>
	/// Holds whichever action button is shown. Code that swaps buttons hides this one, then
	/// reassigns it.
	/// </summary>
	private GameObject currentButton;

	public UILabel labelName;

	public UILabel labelDescription;

	public UILabel labelPrice;

	public Transform contentPopupStylist;

	public Transform popup;

	public UILabel labelMessage;

	public UILabel labelPricePopup;

	public Transform npc;

	public UISprite spriteBackgroundMask;

	/// <summary>
	/// Skin used for the random button, identified by the id 999 in OnCenterOnChild and ChangeSkin.
	/// </summary>
	public PlayerSkin randomSkin;

	public Transform bottomSkinsTransform;

	public Transform buttons;

	public Transform topMenu;

	public UIAtlas normalAtlas;

	public UIAtlas atlasGray;

	private ButtonSkin[] buttonsSkins;

	private bool created;

	private Transform currentButtonSkin;

	private bool fromMainMenu;

	private PlayerSkin currentPlayerSkin;

	/// <summary>
	/// Id of the skin now shown in the preview, with 999 for the random button. OnCenterOnChild
	/// only reacts when the centered id differs from this value.
	/// </summary>
	private int indexCentered;

	private GameObject centeredObject;

	public Transform currentSkin;

	public bool started;

	private bool popupOpen;

	private void Awake()
	{
		// Starts with the selected button as the active action, matching the state Show expects
		// for the saved skin.
		currentButton = buttonSelected;
		buttonSelected.SetActive(true);
		buttonSkin.CreatePool(40);
	}

	private System.Collections.IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		bottomSkinsTransform.SetLocalPositionY(-260f);
		buttons.SetLocalPositionY(-150f);
		topMenu.SetLocalPositionY(100f);
		gameObject.SetActive(false);
		started = true;
	}

	public void CreateScreen()
	{
		// OrderBy is stable, so skins with equal prices keep their order in playerSkins. Button i
		// then belongs to skinsByPrice[i], not to the skin with id i.
		List<PlayerSkin> skinsByPrice = StageManager.Instance.playerSkins.OrderBy(skin => skin.price).ToList();
		buttonsSkins = new ButtonSkin[skinsByPrice.Count];
		// Stays on the random button when no skin matches the saved id, which happens when the
		// saved value is 999.
		currentButtonSkin = buttonRandom;
		for (int i = 0; i < skinsByPrice.Count; i++)
		{
			Transform skinButton = buttonSkin.Spawn(gridTransform);
			buttonsSkins[i] = skinButton.GetComponent<ButtonSkin>();
			skinButton.localScale = Vector3.one;
			// The temporary name is the price. The loop at the end of this method renames each button
			// to its skin id, which UnlockButtonSkin looks up with FindChild.
			skinButton.name = skinsByPrice[i].price.ToString();
			if (SaveManager.Instance.Skin == skinsByPrice[i].id)
			{
				currentButtonSkin = skinButton;
			}
			// Each button shows a copy of the skin at 0.7 scale. Locked skins get a visible Lock
			// child and the gray atlas on every sprite.
			Transform skinPreview = skinsByPrice[i].cachedTransform.Spawn(skinButton);
			skinPreview.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			skinPreview.gameObject.SetActive(true);
			buttonsSkins[i].playerSkin = skinPreview.GetComponent<PlayerSkin>();
			if (!skinsByPrice[i].unlocked)
			{
				skinButton.FindChild("Lock").gameObject.SetActive(true);
				foreach (UISprite sprite in skinPreview.GetComponentsInChildren<UISprite>(true))
				{
					sprite.atlas = atlasGray;
				}
			}
		}
		grid.Reposition();
		centerOn.CenterOn(currentButtonSkin);
		// For example, a saved skin 3 centers on the button holding skin 3 and shows the name key
		// SkinName3.
		ChangeSkin(SaveManager.Instance.Skin);
		created = true;
		scaleOnCenter.enabled = true;
		for (int k = 0; k < buttonsSkins.Length; k++)
		{
			// UnlockButtonSkin finds buttons by these id names.
			buttonsSkins[k].name = buttonsSkins[k].playerSkin.id.ToString();
		}
	}

	public void Show()
	{
		scaleOnCenter.canPlaySound = false;
		// Sounds from scale-on-center stay off for 0.7 seconds while the screen opens.
		scaleOnCenter.Invoke("EnablePlaySound", 0.7f);
		// Any other previous screen leaves fromMainMenu unchanged from the last time it was set.
		if (ScreenManager.Instance.lastScreen == ScreenManager.Instance.screenMainMenu)
		{
			fromMainMenu = true;
		}
		else if (ScreenManager.Instance.lastScreen == ScreenManager.Instance.screenLevelComplete || ScreenManager.Instance.lastScreen == ScreenManager.Instance.screenMinigameComplete)
		{
			fromMainMenu = false;
		}
		gameObject.SetActive(true);
		content.SetLocalPositionX(600f);
		AnimateOpen();
		// Setting this to the saved skin stops the first centering event on that skin from
		// switching away from the selected button.
		indexCentered = SaveManager.Instance.Skin;
		if (!created)
		{
			CreateScreen();
			return;
		}
		lockObject.SetActive(false);
		currentButton.SetActive(false);
		buttonSelected.SetActive(true);
		currentButton = buttonSelected;
		// A spring strength of 100 snaps fast during the opening. EndShow lowers it to 8.
		centerOn.springStrength = 100f;
		centerOn.CenterOn(currentButtonSkin);
		ChangeSkin(SaveManager.Instance.Skin);
	}

	public void Hide()
	{
		centerOn.onCenter -= OnCenterOnChild;
		AnimateHide();
	}

	public void Back()
	{
		if (!ScreenManager.Instance.Animating)
		{
			if (popupOpen)
			{
				ButtonNo();
			}
			else
			{
				ButtonBack();
			}
		}
	}

	private void EndShow()
	{
		ScreenManager.Instance.Animating = false;
		centerOn.springStrength = 8f;
		// Subscribing only here means centering during the open animation does not change the
		// displayed buttons.
		centerOn.onCenter += OnCenterOnChild;
	}

	private void EndHide()
	{
		gameObject.SetActive(false);
		ScreenManager.Instance.Animating = false;
		// Once this screen has hidden, the level complete screen gets its sound back if it is
		// still active.
		if (ScreenManager.Instance.screenLevelComplete.gameObject.activeSelf)
		{
			ScreenManager.Instance.screenLevelComplete.stopSound = false;
		}
	}

	public void ButtonBack()
	{
		if (!ScreenManager.Instance.Animating)
		{
			if (fromMainMenu)
			{
				ScreenManager.Instance.Show(ScreenManager.Instance.screenMainMenu);
			}
			else
			{
				ScreenManager.Instance.Hide(this);
			}
		}
	}

	public void ButtonBuy()
	{
		if (!ScreenManager.Instance.Animating)
		{
			// Opens the confirm popup only if the balance covers the price. Otherwise the bank
			// popup is shown with the price needed.
			if (SaveManager.Instance.Money >= currentPlayerSkin.price)
			{
				ShowPopup();
			}
			else
			{
				PopupBankManager.Instance.ShowPopupNoEnoughCoins(currentPlayerSkin.price);
			}
		}
	}

	public void ButtonSelect()
	{
		SaveManager.Instance.Skin = indexCentered;
		// Uses the last centered object, so a later Show re-centers on the skin that was just
		// chosen.
		currentButtonSkin = centeredObject.transform;
		currentButton.SetActive(false);
		buttonSelected.SetActive(true);
		currentButton = buttonSelected;
	}

	private void OnCenterOnChild(GameObject centeredObject)
	{
		this.centeredObject = centeredObject;
		// The random button is the child named "?". Every other child reads its id from its
		// ButtonSkin preview.
		int skinId = centeredObject.name == "?" ? 999 : centeredObject.GetComponent<ButtonSkin>().playerSkin.id;
		if (skinId != indexCentered)
		{
			indexCentered = skinId;
			ChangeSkin(indexCentered);
			if (skinId != SaveManager.Instance.Skin)
			{
				if (skinId != 999)
				{
					// Skins are looked up in playerSkins using their id as the index.
					currentPlayerSkin = StageManager.Instance.playerSkins[indexCentered];
				}
				else
				{
					currentPlayerSkin = randomSkin;
				}
				if (currentPlayerSkin.unlocked)
				{
					if (currentButton != buttonSelect)
					{
						currentButton.SetActive(false);
						currentButton = buttonSelect;
					}
					buttonSelect.SetActive(true);
					lockObject.SetActive(false);
					return;
				}
				// A locked skin that is not an achievement skin shows the buy button with its
				// price, and the popup label gets the same price. Achievement skins show the like
				// or rate button when their id matches StoreManager.skinLike or skinRate.
				if (!currentPlayerSkin.achievementSkin)
				{
					if (currentButton != buttonBuy)
					{
						currentButton.SetActive(false);
						currentButton = buttonBuy;
					}
					buttonBuy.SetActive(true);
					labelPrice.text = currentPlayerSkin.price.ToString();
					labelPricePopup.text = currentPlayerSkin.price.ToString();
				}
				else
				{
					currentButton.SetActive(false);
					if (currentPlayerSkin.id == StoreManager.skinLike)
					{
						currentButton = buttonLike;
						buttonLike.SetActive(true);
					}
					else if (currentPlayerSkin.id == StoreManager.skinRate)
					{
						currentButton = buttonRate;
						buttonRate.SetActive(true);
					}
				}
				lockObject.SetActive(true);
			}
			else
			{
				if (currentButton != buttonSelected)
				{
					currentButton.SetActive(false);
					currentButton = buttonSelected;
				}
				buttonSelected.SetActive(true);
			}
		}
	}

	private void ChangeSkin(int skinIndex)
	{
		// Name keys are built from the id, such as SkinName999 for the random skin. Locked skins
		// that are neither unlocked nor achievement skins show "???" as their description.
		labelName.text = Localization.Get("SkinName" + skinIndex);
		if (skinIndex != 999)
		{
			if (StageManager.Instance.playerSkins[skinIndex].unlocked)
			{
				labelDescription.text = Localization.Get("SkinDesc" + skinIndex);
			}
			else if (StageManager.Instance.playerSkins[skinIndex].achievementSkin)
			{
				labelDescription.text = Localization.Get("SkinDescAchiev" + skinIndex);
			}
			else
			{
				labelDescription.text = "???";
			}
		}
		else
		{
			labelDescription.text = Localization.Get("SkinDesc" + skinIndex);
		}
	}

	private void EndHidePopup()
	{
		ScreenManager.Instance.Animating = false;
		contentPopupStylist.gameObject.SetActive(false);
	}

	private void EndOpenPopup()
	{
		ScreenManager.Instance.Animating = false;
	}

	public void ButtonNo()
	{
		if (!ScreenManager.Instance.Animating)
		{
			HidePopup();
		}
	}

	public void UnlockButtonSkin(int skinIndex)
	{
		// Does nothing while the grid holds at most one child. Otherwise it finds the button named
		// with the skin id, hides its Lock child and restores the normal atlas.
		if (gridTransform.childCount > 1)
		{
			Transform skinButton = gridTransform.FindChild(skinIndex.ToString());
			skinButton.FindChild("Lock").gameObject.SetActive(false);
			foreach (UISprite sprite in skinButton.GetComponentsInChildren<UISprite>(true))
			{
				sprite.atlas = normalAtlas;
			}
		}
	}

	public void ButtonConfirmBuy()
	{
		if (!ScreenManager.Instance.Animating)
		{
			SoundManager.PlaySFX("money");
			// The centered button is unlocked on screen and the purchase is recorded in
			// SaveManager. Then the popup closes and ButtonSelect saves this skin as the current
			// one.
			centeredObject.transform.FindChild("Lock").gameObject.SetActive(false);
			foreach (UISprite sprite in centeredObject.GetComponentsInChildren<UISprite>(true))
			{
				sprite.atlas = normalAtlas;
			}
			labelDescription.text = Localization.Get("SkinDesc" + indexCentered);
			SaveManager.Instance.PurchasedSkins++;
			SaveManager.Instance.BuySkin(indexCentered);
			HidePopup();
			lockObject.SetActive(false);
			ButtonSelect();
		}
	}

	public void ButtonShop()
	{
		if (!ScreenManager.Instance.Animating)
		{
			ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenShop);
		}
	}

	public void ButtonLike()
	{
		// Disabling the pressed button blocks repeat taps.
		UIButton.current.isEnabled = false;
		SaveManager.Instance.OpenFacebook();
	}

	public void ButtonRate()
	{
		UIButton.current.isEnabled = false;
		SaveManager.Instance.UnlockRateSkin();
		// SaveManager runs ShowPopupRate after a 4-second delay.
		SaveManager.Instance.Invoke("ShowPopupRate", 4f);
	}

	public void EnableSelectButtonAndShowDesc(int skinIndex)
	{
		labelDescription.text = Localization.Get("SkinDesc" + skinIndex);
		// Replaces the like or rate button with the select button once that skin has been
		// unlocked.
		currentButton = buttonSelect;
		buttonRate.SetActive(false);
		buttonLike.SetActive(false);
		buttonSelect.SetActive(true);
	}
}
