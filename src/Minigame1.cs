/*
 * Runs a launch minigame in which the player is charged and then launched a limited number of
 * times. StartGame picks or reuses the player skin, resets the score and the attempts, and either
 * blocks launching behind a delayed tutorial or fades the tutorial label out. While preparing is
 * set, Update raises launchPower toward 1 and squashes and lowers the player to show the charge.
 * Coroutines spawn pooled coin sprites and count the score label up in steps. Close, Restart and
 * Continue go through ResetPlayer, and then hide the game, start it again or grant one extra
 * attempt.
 */
using UnityEngine;
using DG.Tweening;

public partial class Minigame1 : Minigame
{
    public Transform player;

	
	private PlayerSkin playerSkin;

	public Transform flag;

	/// <summary>
	/// This is the player's local Y, read once in Initialize; Update lowers the player from it
	/// while charging.
	/// </summary>
	private float startPosition;

	public float launchPower;

	public int maxDistance;

	public float multiplierMovementSpeed = 10;

	public Transform lanesParent;

	public Transform flagsParent;

	public Transform[] lanes;

	public AnimationCurve movementCurve;

	private bool moving;


	private bool canLaunch = true;

	private int remainingAttemps;

	private int qtyAttemps;

	public UILabel labelRemainingAttemps;

	private bool usedContinue;

	private int tutorialStep;

	public UILabel labelTutorial;

	public UISprite spriteCoins;

	private bool initialized;

	private bool preparing;

	
	private float time;

	private float preparingMoveAmount = 25f;

	public float incrementLaunchPower = 10;

	/// <summary>
	/// Each array has five entries, largest in the middle and falling off symmetrically toward both
	/// ends.
	/// </summary>
	private int[] scores = new int[]{10, 50, 100, 50, 10};

	private int[] coinsValues = new int[]{1, 2, 3, 2, 1};

	private int[] lanePostions = new int[]{0, -20, -40, -60};

	private int totalAttemps = 5;


	private bool tutorialEnabled = true;

	
	#region unity_callbacks

	private void Initialize()
	{
		if (!initialized) {
			// The tutorial stays on unless a saved "PlayedMinigame" key for this id exists and
			// holds true; a missing key shows it.
			tutorialEnabled = ES2.Exists("PlayedMinigame" + id) ? !ES2.Load<bool>("PlayedMinigame" + id) : true;

			// The pools must exist before flag or spriteCoins are spawned or recycled.
			flag.CreatePool(5);
			spriteCoins.CreatePool(3);
			startPosition = player.localPosition.y;
		}
	}

	/// <summary>
	/// The object stays active through its first frame, then hides itself until StartGame is called
	/// from outside.
	/// </summary>
	private System.Collections.IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		gameObject.SetActive(false);
	}

	public override void StartGame ()
	{
		earnedCoins = 0;

		Initialize();
		usedContinue = false;


		// A saved skin of 999 draws a random unlocked skin each game; the int Random.Range
		// excludes Count, so the index stays inside the list.
		if (SaveManager.Instance.Skin == 999) {
			StageManager.Instance.currentPlayerSkin = StageManager.Instance.playerSkins[SaveManager.Instance.unlockedSkins[UnityEngine.Random.Range(0, SaveManager.Instance.unlockedSkins.Count)]];
		}
		Transform playerTemp = StageManager.Instance.currentPlayerSkin.cachedTransform;
		

		// The spawned skin instance is kept while its id matches; otherwise it is recycled and the
		// current skin is spawned under player.
		if (playerSkin != null) {
			if (playerSkin.id != StageManager.Instance.currentPlayerSkin.id) {
				playerSkin.transform.Recycle();
				playerTemp = StageManager.Instance.currentPlayerSkin.transform.Spawn(player);
			} else {
				playerTemp = playerSkin.cachedTransform;
			}
		} else {
			playerTemp = StageManager.Instance.currentPlayerSkin.transform.Spawn(player);
		}


		playerTemp.SetLocalPositionY(17.28f);
		playerTemp.SetScale(0.4f);
		playerTemp.gameObject.SetActive(true);
		playerSkin = playerTemp.GetComponent<PlayerSkin>();

		qtyAttemps = 0;
		score = 0;
		remainingAttemps = totalAttemps;
		labelRemainingAttemps.text = remainingAttemps.ToString();
		ScreenManager.Instance.screenMinigame.labelScore.text = "0";
		
		canLaunch = true;
		// This clears the flags left over from the previous run.
		flag.RecycleAll();

		if (tutorialEnabled) {
			// Launching stays blocked until the tutorial flow allows it, and ShowTutorial runs one
			// second later.
			canLaunch = false;
			labelTutorial.text = Localization.Get("Tuto1-Minigame1");
			Invoke("ShowTutorial", 1f);
		} else {
			labelTutorial.DOFade(0f, 0.2f);
		}
	}

	private void Update()
	{
		if (preparing) {
			// For example, incrementLaunchPower 10 at a deltaTime of 0.02 adds 0.2 per frame and
			// reaches the clamp of 1 after five frames; the player then sits 25 below
			// startPosition with a Y scale of 0.7.
			launchPower = Mathf.Clamp(launchPower + Time.deltaTime * incrementLaunchPower, 0, 1);
			player.SetLocalPositionY(startPosition - preparingMoveAmount * launchPower);
			player.localScale = new Vector3(1f, 1f - launchPower * 0.3f, 1f);
		}
	}
	#endregion

	/// <summary>
	/// Coins appear at the player while moving and at the flag otherwise. Each flies 0.6 s to a
	/// point jittered by ±2 and is recycled when it lands, with 0.15 s between coins. Money is
	/// credited only after the last coin is spawned.
	/// </summary>
	private System.Collections.IEnumerator AnimateEarnCoins(int qtyCoins)
	{
		for (int i = 0; i < qtyCoins; i++) {
			UISprite coinsTemp = spriteCoins.Spawn(transform);
			coinsTemp.transform.SetScale(1f);
			coinsTemp.cachedTransform.localPosition = Vector3.zero;
			coinsTemp.alpha = 0f;
			coinsTemp.transform.position = moving ? player.position : flag.position;
			coinsTemp.DOFade(1f, 0.1f);
			yield return new WaitForEndOfFrame();
			Vector3 finalPos = new Vector3(12.82f + UnityEngine.Random.Range(-2f, 2f), 29.18f + UnityEngine.Random.Range(-2f, 2f), 0f);
			coinsTemp.transform.DOMove(finalPos, 0.6f).OnComplete(()=>coinsTemp.Recycle());
			yield return new WaitForSeconds(0.15f);
		}
		earnedCoins += qtyCoins;
		SaveManager.Instance.Money += qtyCoins;

	}

	private System.Collections.IEnumerator AnimateScore(int scoreFrom, int scoreToAdd)
	{
		// Integer halving spreads the count over 0.2 s. For 50 points that is 25 steps of 0.008 s,
		// and the label ends at scoreFrom+50; for 11 points it is 5 steps, ending at scoreFrom+10.
		// Only the label changes, not score.
		int steps = scoreToAdd / 2;
		float timePerStep = 0.2f / steps;

		for (int i = 0; i < steps; i++) {
			yield return new WaitForSeconds(timePerStep);
			scoreFrom += 2;
			ScreenManager.Instance.screenMinigame.labelScore.text = scoreFrom.ToString();
		}
	}

	public void ButtonRestart()
	{
	}


	#region minigame_functions


	public override void Close()
	{
		ResetPlayer();
		gameObject.SetActive(false);
	}

	public override void Restart()
	{
		ResetPlayer();
		StartGame();
	}

	public override void Continue()
	{
		// A continue grants exactly one attempt, re-enables launching and goes straight to the
		// next launch.
		usedContinue = true;
		print("CONTINUE");
		remainingAttemps = 1;
		labelRemainingAttemps.text = remainingAttemps.ToString();
		canLaunch = true;
		NextLaunch();
	}

    #endregion
    #region tutorial

    #endregion
}
