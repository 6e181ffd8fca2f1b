/*
 * Runs a trampoline jump minigame. StartGame picks or reuses the skin under player and restores
 * the rest pose through Reset. It also restarts the timing value at startTime and clears the
 * score. Presses call Jump only while canClick is true; the tutorial keeps it false until
 * ShowTutorial runs one second later. Continue keeps the score: it raises time to at least 0.6,
 * restores the trampoline pose and picks the face from the score.
 */
using UnityEngine;

public partial class Minigame2 : Minigame
{
    public Transform player;
	public UISprite spriteShadow;

	public PlayerSkin playerSkin;

	private float time;

	public Transform trampoline;

	public UILabel labelTooEarly;

	private bool canClick = true;

	private bool usedContinue;

	/// <summary>
	/// Copied into time on every StartGame.
	/// </summary>
	private float startTime = 0.8f;

	private int tutorialStep;

	private bool tutorialEnabled = true;

	public UILabel labelTutorial;

	public int earnCoinsProbability = 30;

	public float delayCheckDie = 0.1f;

	public UISprite spriteCoins;

	private bool initialized;


	public AnimationCurve curveFirstJump;

	public AnimationCurve curve;

	#region unity_callbacks


	private void Initialize()
	{
		if (!initialized) {
			// The tutorial shows unless a saved "PlayedMinigame" key for this id holds true.
			tutorialEnabled = ES2.Exists("PlayedMinigame" + id) ? !ES2.Load<bool>("PlayedMinigame" + id) : true;
			spriteCoins.CreatePool(3);
		}
	}

	public override void StartGame()
	{
		Initialize();
		earnedCoins = 0;

		if (SaveManager.Instance.Skin == 999) {
			StageManager.Instance.currentPlayerSkin = StageManager.Instance.playerSkins[SaveManager.Instance.unlockedSkins[UnityEngine.Random.Range(0, SaveManager.Instance.unlockedSkins.Count)]];
		}
		Transform playerTemp = StageManager.Instance.currentPlayerSkin.cachedTransform;
		
		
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
		
		playerTemp.SetScale(0.4f);
		
		playerTemp.gameObject.SetActive(true);
		playerSkin = playerTemp.GetComponent<PlayerSkin>();
		
		// Reset uses playerSkin, so it must come after the skin assignment above.
		Reset();
		time = startTime;
		usedContinue = false;
		score = 0;
		ScreenManager.Instance.screenMinigame.labelScore.text = "0";
		canClick = true;
		
		if (tutorialEnabled) {
			canClick = false;
			labelTutorial.text = Localization.Get("Tuto1-Minigame2");
			Invoke("ShowTutorial", 1f);
		} else {
			labelTutorial.alpha = 0f;
		}
		
	}

	/// <summary>
	/// NGUI sends true on press and false on release, so only the press starts a jump.
	/// </summary>
	private void OnPress(bool pressing)
	{
		if (pressing && canClick) {
			Jump();
		}
	}

	public void ButtonRestart()
	{
		// timeScale survives scene loads, so it is restored to 1 before scene 1 is reloaded.
		Time.timeScale = 1;
		Application.LoadLevel(1);
	}

	#endregion

	#region minigame_functions

	public override void Close()
	{
		Reset();
		gameObject.SetActive(false);
	}

	private void Reset()
	{
		// This is the rest pose: shadow fully visible at 0.4, player on groundY, trampoline
		// unsquashed, normal face.
		spriteShadow.alpha = 1f;
		spriteShadow.cachedTransform.SetScale(0.4f);
		player.localPosition = new Vector2(0, groundY);
		trampoline.localScale = new Vector3(0.97f, 0.93f, 1f);

		playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Normal, -1f);

		player.SetScale(1f);
	}

	public override void Restart ()
	{
		StartGame();
	}

	public override void Continue()
	{
		// For example, time 0.45 becomes 0.6, while 0.8 is left unchanged.
		if (time < 0.6f) {
			time = 0.6f;
		}

		usedContinue = true;
		trampoline.localScale = new Vector3(0.97f, 0.93f, 1f);


		// From a score of 10 up the Walking face is used; below it the Normal face.
		if (score >= 10) {
			playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Walking, -1f);
		} else {
			playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Normal, -1f);
		}


		player.SetScale(1f);



		canClick = true;
	}
    #endregion

    #region tutorial
    
    #endregion
}
