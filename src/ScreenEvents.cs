/*
 * Drives the events screen, where each event opens a minigame. SetButtons builds one button per
 * entry of the event manager's order, using a pooled placeholder for ids not listed as available,
 * and fills countdown labels from server time. Show runs SetButtons only on first use, subscribes
 * to centering and refreshes the countdowns every 10 seconds; Hide undoes both. ButtonEvent either
 * centers a tapped button or, for the centered one, starts its minigame, refreshes from the
 * server, or opens the unlock offer. Button names carry the event id at character 14, and the
 * highscore and play logic read it back from there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public partial class ScreenEvents : MonoBehaviour, IScreen
{
	#region Vars
	public Transform content;
	public UILabel[] labelsEventName;
	public Transform topMenu;
	public UISprite backgroundSprite;
	public Color originalColorBackground;

	public Transform panelTransform;
	public Transform gridTransform;
	public UICenterOnChild centerOnChild;
	public UIGrid grid;
	public bool started;

	public UISprite spriteFadeMinigame;

	public UILabel labelHighscore;
	public UILabel labelHighscoreTitle;
	public Color[] colorsHighscore;
	public Transform lockTransform;
	public Transform prizesTransform;
	public Transform[] buttonsEvent;
	/// <summary>
	/// Buttons in display order, index-aligned with the event manager's order array;
	/// UpdateTimeRemaining indexes it by that array's length, so SetButtons must have run first.
	/// </summary>
	public List<Transform> buttonsEventOrdered;
	public Transform buttonUnavailableEvent;
	/// <summary>
	/// Event ids that have a real button in buttonsEvent, at index id - 1; any other id in the
	/// order gets a placeholder.
	/// </summary>
	List<int> availableEvents = new List<int>() { 1, 2, 3 };

	public UISprite spriteBackgroundStars;

	public Transform[] prizesContent;
	public GameObject[] prizesCompleted;

	public UILabel[] labelsPrizeScores;
	public UILabel[] labelsPrizeCoinsValue;

	public UILabel labelsPriceOneEvent;
	public UILabel labelsPriceAllEvents;

	public UISprite backgroundSpriteUnlockEvent;
	public Transform contentUnlockEvent;
	public GameObject screenUnlockEvent;

	public GameObject[] spritesSocial;

	/// <summary>
	/// Set by SetButtons so Show builds the buttons only once.
	/// </summary>
	public bool loaded;
	Transform lastCenteredObject;
	bool open1Time;

	public GameObject centeredObject;
	public Transform currentButton;
	#endregion
	#region Inherited
	/// <summary>
	/// Waits for the end of the first frame before placing the hidden positions, filling a pool of
	/// two placeholder buttons and deactivating the screen.
	/// </summary>
	IEnumerator Start() {
		yield return new WaitForEndOfFrame();

		spritesSocial[0].SetActive(false);
		spritesSocial[1].SetActive(true);

		backgroundSpriteUnlockEvent.alpha = 0.0f;
		contentUnlockEvent.SetLocalPositionY(600);

		buttonUnavailableEvent.CreatePool(2);
		content.SetLocalPositionY(-770);
		gameObject.SetActive(false);

		started = true;

		UpdateEventNames();

		labelsPrizeCoinsValue[0].text = EventManager.prizeCoinsValues[0].ToString();
		labelsPrizeCoinsValue[1].text = EventManager.prizeCoinsValues[1].ToString();
	}

	public void UpdateEventNames() {
		for (int i = 0; i < labelsEventName.Length; i++) {
			labelsEventName[i].text = Localization.Get("EventName" + (i + 1));
		}
	}

	public void Show() {
		gameObject.SetActive(true);
		topMenu.SetLocalPositionY(200);
		spriteBackgroundStars.alpha = 0.0f;

		ES2.Save(EventManager.Instance.eventsOrder[0], "LastEvent");
		ScreenManager.Instance.screenMainMenu.SetEventNotification(false);
		PlayerPrefs.SetInt("OpenedEvent", 1);

		if (!loaded) {
			SetButtons();
		}

		InvokeRepeating("UpdateTimeRemaining", 10, 10);
		centerOnChild.onCenter += OnCenterOnChild;

		AnimateOpen();
	}

	/// <summary>
	/// Index 0 is the running event, so its title reads time remaining; later ones read time to
	/// begin. Purchased events read the prize refresh title instead.
	/// </summary>
	public void UpdateLabelsTime() {
		if (buttonsEventOrdered.Count > 0) {
			if (EventManager.Instance.eventsPurchased[EventManager.Instance.eventsOrder[0] - 1])
				buttonsEventOrdered[0].FindChild("Button/Button Content/Time Remaining/Label Title").GetComponent<UILabel>().text = Localization.Get("PrizesRefresh");
			else
				buttonsEventOrdered[0].FindChild("Button/Button Content/Time Remaining/Label Title").GetComponent<UILabel>().text = Localization.Get("TimeRemaining");


			for (int i = 1; i < buttonsEventOrdered.Count; i++) {
				if (EventManager.Instance.eventsPurchased[EventManager.Instance.eventsOrder[i] - 1])
					buttonsEventOrdered[i].FindChild("Button/Button Content/Time Remaining/Label Title").GetComponent<UILabel>().text = Localization.Get("PrizesRefresh");
				else
					buttonsEventOrdered[i].FindChild("Button/Button Content/Time Remaining/Label Title").GetComponent<UILabel>().text = Localization.Get("TimeToBegin");
			}

			UpdateTimeRemaining();
		}
	}

	public void SetButtons() {
		buttonsEventOrdered = new List<Transform>();
		buttonUnavailableEvent.RecycleAll();

		loaded = true;
		System.TimeSpan span = new System.TimeSpan();

		for (int i = 0; i < EventManager.Instance.eventsOrder.Length; i++) {
			if (availableEvents.Contains(EventManager.Instance.eventsOrder[i])) {
				// The name is the order index, then "Button Event ", then the id, e.g. "0Button
				// Event 2", which puts the id at character 14 while the index is one digit.
				buttonsEvent[EventManager.Instance.eventsOrder[i] - 1].name = i + "Button Event " + EventManager.Instance.eventsOrder[i];
				buttonsEventOrdered.Add(buttonsEvent[EventManager.Instance.eventsOrder[i] - 1]);
			} else {
				Transform button = buttonUnavailableEvent.Spawn();
				button.gameObject.SetActive(false);
				// Id 0 at character 14 marks a placeholder, which the highscore code below fades
				// out.
				button.name = i + "Button Event 0";
				button.gameObject.SetActive(true);

				grid.AddChild(button);
				button.SetScale(1.1f);

				buttonsEventOrdered.Add(button);
			}

			UILabel labelTimeRemaining = buttonsEventOrdered[i].FindChild("Button/Button Content/Time Remaining/Label Time").GetComponent<UILabel>();
			UILabel labelTimeRemainingTitle = buttonsEventOrdered[i].FindChild("Button/Button Content/Time Remaining/Label Title").GetComponent<UILabel>();

			// The current event ends hoursToNextEvent after its start; that end is also when the
			// next event begins.
			System.DateTime start = EventManager.Instance.timeEventStart.AddHours(EventManager.Instance.hoursToNextEvent);

			if (i == 0) {
				if (EventManager.Instance.eventsPurchased[EventManager.Instance.eventsOrder[i] - 1])
					labelTimeRemainingTitle.text = Localization.Get("PrizesRefresh");
				else
					labelTimeRemainingTitle.text = Localization.Get("TimeRemaining");

				// Clamping to server time keeps the span from going negative once the event is
				// over, so it shows zeros.
				if (start.CompareTo(ServerManager.Instance.GetUpdatedServerTime()) < 0) {
					start = ServerManager.Instance.GetUpdatedServerTime();
				}

				span = start.Subtract(ServerManager.Instance.GetUpdatedServerTime());

				labelTimeRemaining.text = string.Format(Localization.Get("TimeFormated"), span.Days, span.Hours, span.Minutes);
			} else {
				if (EventManager.Instance.eventsPurchased[EventManager.Instance.eventsOrder[i] - 1]) {
					labelTimeRemainingTitle.text = Localization.Get("PrizesRefresh");
					labelTimeRemaining.text = buttonsEventOrdered[0].FindChild("Button/Button Content/Time Remaining/Label Time").GetComponent<UILabel>().text;
				} else {
					// The span is added to after formatting, so button 1 shows the same time as
					// button 0 and each later one adds hoursToNextEvent: with 24 hours and 5 left,
					// buttons read 5h, 5h, 29h.
					labelTimeRemaining.text = string.Format(Localization.Get("TimeFormated"), span.Days, span.Hours, span.Minutes);
					labelTimeRemainingTitle.text = Localization.Get("TimeToBegin");
				}

				span = span.Add(new System.TimeSpan(EventManager.Instance.hoursToNextEvent, 0, 0));
			}
		}

		grid.Reposition();

		// The first button is centered below, so the highscore shown belongs to it.
		centeredObject = buttonsEventOrdered[0].gameObject;

		if (centeredObject.name[14] != '0') {
			int id = int.Parse(centeredObject.name[14] + "");
			labelHighscore.color = colorsHighscore[id - 1];
			labelHighscoreTitle.color = colorsHighscore[id - 1];

			UpdateHighscore(id);
		} else {
			labelHighscore.DOFade(0, 0.2f);
			labelHighscoreTitle.DOFade(0, 0.2f);
		}

		centerOnChild.CenterOn(buttonsEventOrdered[0]);
	}

	/// <summary>
	/// Fills the four prize slots; slot 3 reuses index 2 of the minigame's prize data through the
	/// clamp, so slots 2 and 3 are alternatives for the last prize.
	/// </summary>
	void UpdatePrizes(int minigameID) {
		Minigame minigame = EventManager.Instance.minigames[minigameID - 1];

		for (int i = 0; i < 4; i++) {
			prizesCompleted[i].SetActive(minigame.prizesReceived[Mathf.Clamp(i, 0, 2)]);
		}

		// Once the last prize is received the slots keep their current visibility; before that,
		// the slot at index 3 replaces the skin slot when the skin is already unlocked.
		if (!minigame.prizesReceived[2]) {
			if (minigame.skinAlreadyUnlocked) {
				prizesContent[2].parent.gameObject.SetActive(false);
				prizesContent[3].parent.gameObject.SetActive(true);
			} else {
				prizesContent[2].parent.gameObject.SetActive(true);
				prizesContent[3].parent.gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < 4; i++) {
			labelsPrizeScores[i].text = minigame.prizeScores[Mathf.Clamp(i, 0, 2)].ToString();
		}
	}

	/// <summary>
	/// Repeats the countdown math of SetButtons for the Time label only; called every 10 seconds
	/// while the screen is shown.
	/// </summary>
	void UpdateTimeRemaining() {
		System.TimeSpan span = new System.TimeSpan();

		for (int i = 0; i < EventManager.Instance.eventsOrder.Length; i++) {
			UILabel labelTimeRemaining = buttonsEventOrdered[i].FindChild("Button/Button Content/Time Remaining/Label Time").GetComponent<UILabel>();
			System.DateTime start = EventManager.Instance.timeEventStart.AddHours(EventManager.Instance.hoursToNextEvent);

			if (i == 0) {
				if (start.CompareTo(ServerManager.Instance.GetUpdatedServerTime()) < 0) {
					start = ServerManager.Instance.GetUpdatedServerTime();
				}

				span = start.Subtract(ServerManager.Instance.GetUpdatedServerTime());

				labelTimeRemaining.text = string.Format(Localization.Get("TimeFormated"), span.Days, span.Hours, span.Minutes);
			} else {
				if (EventManager.Instance.eventsPurchased[EventManager.Instance.eventsOrder[i] - 1]) {
					labelTimeRemaining.text = buttonsEventOrdered[0].FindChild("Button/Button Content/Time Remaining/Label Time").GetComponent<UILabel>().text;
				} else {
					labelTimeRemaining.text = string.Format(Localization.Get("TimeFormated"), span.Days, span.Hours, span.Minutes);
				}

				span = span.Add(new System.TimeSpan(EventManager.Instance.hoursToNextEvent, 0, 0));
			}
		}
	}

	public void Hide() {
		// Stops the repeat and removes the handler that Show added, so repeated Show and Hide
		// calls do not stack them.
		CancelInvoke("UpdateTimeRemaining");
		centerOnChild.onCenter -= OnCenterOnChild;
		centerOnChild.enabled = false;

		AnimateHide();
	}

	public void Back() {
		ButtonBack();
	}

	/// <summary>
	/// Centering stays disabled from Hide until the open animation ends here.
	/// </summary>
	void EndShow() {
		centerOnChild.enabled = true;
		ScreenManager.Instance.Animating = false;
	}

	void EndHide() {
		gameObject.SetActive(false);
		ScreenManager.Instance.Animating = false;
	}
	#endregion
	#region Button callbacks
	public void UpdateHighscore(int id) {
		switch (id) {
			case 1:
				labelHighscore.text = EventManager.Instance.minigame1.bestScore + "";
				break;
			case 2:
				labelHighscore.text = EventManager.Instance.minigame2.bestScore + "";
				break;
			case 3:
				labelHighscore.text = EventManager.Instance.minigame3.bestScore + "";
				break;
		}
	}

	public void ButtonEvent() {
		if (!ScreenManager.Instance.Animating) {
			// The clicked UIButton sits one level under the named event button, so its parent
			// carries the id.
			currentButton = UIButton.current.transform.parent;

			if (currentButton.gameObject != centeredObject) {
				centerOnChild.CenterOn(currentButton);
			} else {
				// An ended event triggers a server refresh instead of a launch, so stale ordering
				// is not played.
				if (EventManager.Instance.EventHasEnded()) {
					InternetChecker.Instance.CheckInternetAndExecuteOnServer("GetEventsInfoAndRefreshScreen", true);
					return;
				}

				int eventId = int.Parse(currentButton.name[14] + "");

				// Playable when it is the running event or has been purchased; anything else opens
				// the unlock offer.
				if (eventId == EventManager.Instance.eventsOrder[0] || EventManager.Instance.eventsPurchased[eventId - 1]) {
					switch (eventId) {
						case 1:
							EventManager.Instance.currentMinigame = EventManager.Instance.minigame1;
							break;
						case 2:
							EventManager.Instance.currentMinigame = EventManager.Instance.minigame2;
							break;
						case 3:
							EventManager.Instance.currentMinigame = EventManager.Instance.minigame3;
							break;
					}

					ScreenManager.Instance.Hide(this);

					// The fade reaches full cover at 0.3 s, LoadMinigame runs then behind it, and
					// the fade out starts at 0.7 s.
					spriteFadeMinigame.DOFade(1, 0.3f);
					spriteFadeMinigame.DOFade(0, 0.2f).SetDelay(0.7f);

					Invoke("LoadMinigame", 0.3f);
				} else {
					ButtonUnlockEvent();
				}
			}
		}
	}

	void LoadMinigame() {
		EventManager.Instance.currentMinigame.gameObject.SetActive(true);
		EventManager.Instance.currentMinigame.StartGame();

		ScreenManager.Instance.Show(ScreenManager.Instance.screenMinigame);
	}

	/// <summary>
	/// If the Play Games platform is not signed in, authenticates first; success stores the user id
	/// and clears the declined flag, failure records a decline.
	/// </summary>
	public void ButtonLeaderboard() {
		if (PlayGamesPlatform.Instance.IsAuthenticated()) {
			Social.ShowLeaderboardUI();
		} else {
			Social.localUser.Authenticate((bool success) => {
				if (success) {
					SaveManager.Instance.CheckFirstSocialLogin();

					Social.ShowLeaderboardUI();

					ServerManager.Instance.userId = Social.localUser.id;

					ES2.Save(false, "DeclinedLogin");
				} else {
					ES2.Save(true, "DeclinedLogin");
				}
			});
		}
	}

	public void ButtonBack() {
		if (!ScreenManager.Instance.Animating) {
			// Back closes the unlock offer if it is open rather than leaving the screen.
			if (screenUnlockEvent.activeSelf)
				ButtonNotNow();
			else
				ScreenManager.Instance.Show(ScreenManager.Instance.screenMainMenu);
		}
	}

	/// <summary>
	/// Id of the event offered in the unlock screen; it builds the store item name and chooses
	/// whose prizes RefreshPrizes shows.
	/// </summary>
	int eventToUnlock;
	public void ButtonUnlockThisEvent() {
		StoreManager.Instance.BuyItem("event" + eventToUnlock);
	}

	public void ButtonUnlockAllEvents() {
		StoreManager.Instance.BuyItem("allevents");
	}

	public void SetPrices() {
		PurchasableItem item = Unibiller.GetPurchasableItemById("com.fennotix.mrsquare.event1");
		string itemPrice = item.localizedPriceString;

		// An empty localized price leaves the label's existing text in place.
		if (!string.IsNullOrEmpty(itemPrice))
			labelsPriceOneEvent.text = itemPrice;

		item = Unibiller.GetPurchasableItemById("com.fennotix.mrsquare.allevents");
		itemPrice = item.localizedPriceString;

		if (!string.IsNullOrEmpty(itemPrice))
			labelsPriceAllEvents.text = itemPrice;
	}

	void DisableUnlockScreen() {
		screenUnlockEvent.SetActive(false);
	}

	void RefreshPrizes() {
		UpdatePrizes(eventToUnlock);
	}
	#endregion
}
