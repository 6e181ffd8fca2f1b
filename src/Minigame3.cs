/*
 * Runs a minigame with enemies on four sides, in which the player swipes to move. Each Enemy holds
 * a transform and its direction and goes into enemies and into one per-side list chosen by its
 * direction index. StartGame picks the skin, creates fresh lists and resets spawn and move
 * timings. It then either runs a tutorial that spawns one enemy from each side a second apart, or
 * starts MoveEnemies and the endless spawn loop after one second. Swipes come from IT_Gesture
 * while enabled and are accepted once per mouse press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Minigame3 : Minigame
{
    public Transform player;
	public PlayerSkin playerSkin;

	public Transform enemy;

	public Transform panelEnemies;

	private List<Enemy> enemies;

	private List<Enemy> leftEnemies;

	private List<Enemy> rightEnemies;

	private List<Enemy> topEnemies;

	private List<Enemy> bottomEnemies;
	/// <summary>
	/// The order matters: indices 0 to 3 map to the left, right, bottom and top lists in both spawn
	/// methods.
	/// </summary>
	private Vector2[] directions;

	public float startEnemySpawnInterval;

	public float startEnemyMoveInterval;

	public float startEnemyMoveTime;
	private bool playing;
	private bool usedContinue;

	private int spawnDistance = 200;

	private int moveCount = 1;

	public int enemyMoveDistance;
	/// <summary>
	/// Set to 80% of the screen height in Start; swipes that end at or above it are ignored.
	/// </summary>
	private float swipeLimitY;

	private int tutorialStep;

	public UILabel labelTutorial;
	public GameObject maskTutorial;
	public UISprite spriteBackgroundTutorial;

	private bool tutorialEnabled = true;

	private bool canSwipe = true;

	private bool canMove = true;

	public UISprite spriteCoins;
	public UISprite spriteEnemyHit;

	private bool initialized;

	public float playerMoveTime;

	public int playerMoveDistance;

	public AnimationCurve curvePlayerMove;

	public int playerAttackDistance = 50;

	private float enemySpawnInterval;

	private float enemyMoveInterval;

	private float enemyMoveTime;

	public int earnCoinsProbability = 30;
	

	/// <summary>
	/// Enemy is a value type, so the copies in enemies and in a side list are separate but share
	/// one Transform.
	/// </summary>
	public struct Enemy
	{
		public Transform enemyTransform;
		public Vector3 direction;

		public Enemy(Transform enemyTransform, Vector3 direction)
		{
			this.enemyTransform = enemyTransform;
			this.direction = direction;
		}
	}

	#region unity_callbacks

	private void OnEnable()
	{
		// Subscribing on enable and unsubscribing on disable keeps a hidden minigame from getting
		// swipes and stops the handler from being added twice.
		IT_Gesture.onSwipeEndE += OnSwipe;
	}

	private void OnDisable()
	{
		IT_Gesture.onSwipeEndE -= OnSwipe;
	}

	private void Start()
	{
		swipeLimitY = Screen.height * 0.8f;
	}

	private void Initialize()
	{
		if (!initialized) {
			tutorialEnabled = ES2.Exists("PlayedMinigame" + id) ? !ES2.Load<bool>("PlayedMinigame" + id) : true;
			spriteCoins.CreatePool(5);
			// Pooled up front so SpawnEnemy can draw on it.
			enemy.CreatePool(10);

			directions = new Vector2[] {
				new Vector2(1, 0),
				new Vector2(-1, 0),
				new Vector2(0, 1),
				new Vector2(0, -1)
			};
		}
	}

	public override void StartGame()
	{
		playing = true;
		moveCount = 0;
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

		playerTemp.SetScale(0.3f);

		playerTemp.gameObject.SetActive(true);
		playerSkin = playerTemp.GetComponent<PlayerSkin>();

		Initialize();
		usedContinue = false;
		// Fresh lists on every start, so entries from an earlier run are not kept here.
		enemies = new List<Enemy>();
		leftEnemies = new List<Enemy>();
		rightEnemies = new List<Enemy>();
		topEnemies = new List<Enemy>();
		bottomEnemies = new List<Enemy>();
		enemySpawnInterval = startEnemySpawnInterval;
		enemyMoveInterval = startEnemyMoveInterval;
		enemyMoveTime = startEnemyMoveTime;
		ScreenManager.Instance.screenMinigame.labelScore.text = "0";
		// In the tutorial the player can't move, enemies come only from SpawnTutorialEnemy, and
		// the attack distance is 100 instead of 80.
		if (tutorialEnabled) {
			maskTutorial.SetActive(true);
			canMove = false;
			StartCoroutine(SpawnTutorialEnemy());
			Invoke("MoveEnemies", 1f);
			playerAttackDistance = 100;
		} else {
			playerAttackDistance = 80;
			Invoke("MoveEnemies", 1f);
			Invoke("StartSpawnRoutine", 1f);
			canMove = true;
			labelTutorial.alpha = 0f;
		}
		
	}

	private void CheckEnemyPosition()
	{
		// Once the first enemy is within 100 local units, ShowTutorial is scheduled 0.1 s before
		// the current enemy move time ends.
		if (tutorialEnabled && enemies.Count > 0) {
			if (Vector3.Distance(enemies[0].enemyTransform.localPosition, player.localPosition) <= 100) {
				Invoke("ShowTutorial", enemyMoveTime - 0.1f);
			}
		}
	}

	private void DelayEndGame()
	{
		// When playing is false, the end screens are skipped.
		if (playing) {
			SaveHighscore();

			// Continue is offered only once per game and only above 10 points; a score of 10 goes
			// straight to the complete screen. The complete screen is filled in both cases.
			if (!usedContinue && score > 10) {
				ScreenManager.Instance.screenMinigameComplete.Set(earnedCoins, score, bestScore);
				ScreenManager.Instance.screenMinigameContinue.Set(score, bestScore);
				ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenMinigameContinue);
			} else {
				ScreenManager.Instance.screenMinigameComplete.Set(earnedCoins, score, bestScore);
				ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenMinigameComplete);
			}
		}
	}

	private IEnumerator SpawnTutorialEnemy()
	{
		// For example, direction (1,0) spawns at (-200,0) and goes into leftEnemies; (0,1) spawns
		// at (0,-200) and goes into bottomEnemies.
		for (int i = 0; i < 4; i++) {
			Vector2 direction = directions[i];
			Transform enemyTemp = enemy.Spawn(panelEnemies, -spawnDistance * direction);
			enemyTemp.SetScale(1f);
			enemyTemp.gameObject.SetActive(true);
			Enemy enemyStruct = new Enemy(enemyTemp, direction);
			enemies.Add(enemyStruct);
			switch (i) {
				case 0:
					leftEnemies.Add(enemyStruct);
					break;
				case 1:
					rightEnemies.Add(enemyStruct);
					break;
				case 2:
					bottomEnemies.Add(enemyStruct);
					break;
				case 3:
					topEnemies.Add(enemyStruct);
					break;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	private void SlowDelay()
	{
		if (canMove && tutorialEnabled) {
			// Time stops entirely only when moving is allowed during the tutorial; Time.timeScale
			// stays 0 until something sets it again.
			Time.timeScale = 0f;
		}
	}

	private void SpawnEnemy()
	{
		// The int Random.Range gives 0 to 3 with equal odds, one per side.
		int side = Random.Range(0, 4);
		Vector2 direction = directions[side];
		Transform enemyTemp = enemy.Spawn(panelEnemies, -spawnDistance * direction);
		enemyTemp.SetScale(1f);
		enemyTemp.gameObject.SetActive(true);
		Enemy enemyStruct = new Enemy(enemyTemp, direction);
		enemies.Add(enemyStruct);
		switch (side) {
			case 0:
				leftEnemies.Add(enemyStruct);
				break;
			case 1:
				rightEnemies.Add(enemyStruct);
				break;
			case 2:
				bottomEnemies.Add(enemyStruct);
				break;
			case 3:
				topEnemies.Add(enemyStruct);
				break;
		}
	}

	private IEnumerator SpawnRoutine()
	{

		// The interval is read each cycle, so a change to enemySpawnInterval applies from the next
		// spawn.
		yield return new WaitForSeconds(enemySpawnInterval);
		SpawnEnemy();

		// Each cycle starts a new coroutine rather than looping. Deactivating the GameObject stops
		// the chain.
		StartCoroutine(SpawnRoutine());
	}

	private void OnSwipe(SwipeInfo sw)
	{
		if (canSwipe && sw.endPoint.y < swipeLimitY) {
			// A swipe shorter than 10 units still uses up the press but moves nothing.
			if (Vector3.Distance(sw.startPoint, sw.endPoint) >= 10) {
				string direction = Direction(sw.angle);
				Move(direction);
			}
			// Swiping is re-armed only by the next mouse press in Update.
			canSwipe = false;
		}
	}

	/// <summary>
	/// Takes an angle in degrees and splits it into four 70° sectors, with "right" wrapping through
	/// 0. The 20° gaps between sectors return an empty string. For example, 90 gives "up", 140
	/// gives "", and 350 gives "right".
	/// </summary>
	private string Direction(float angle)
	{
		string direction = string.Empty;
		if (angle > 55 && angle < 125) {
			direction = "up";
		} else if (angle > 145 && angle < 215) {
			direction = "left";
		} else if (angle > 235 && angle < 305) {
			direction = "down";
		} else if ((angle > 325) || (angle < 35)) {
			direction = "right";
		}
		return direction;
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0)) {
			canSwipe = true;
		}
	}

	

	#endregion

	#region minigame_functions

	public void ButtonRestart()
	{
		Application.LoadLevel(1);
	}

	public override void Close()
	{
		Reset();
		gameObject.SetActive(false);
	}

	public override void Restart ()
	{
		// Restart clears the board through Reset before the lists and timings are rebuilt.
		Reset();
		StartGame();
	}

	private void StartSpawnRoutine()
	{
		StartCoroutine(SpawnRoutine());
	}
	#endregion
}
