/*
 * Runs the grid puzzle's sliding movement. One swipe direction is applied to every player on the
 * stage, and each player steps cell by cell until it is stopped. Move either starts a swipe
 * through SetMovements or holds the direction in nextMove while players are still busy. Update
 * then calls TryMove each frame for every player that is trying to move and not already moving,
 * until none is trying. TryMove reads and rewrites currentStage.stageFloorsInfo (cell codes and
 * occupancy) and steppedFloors. It resolves portals, arrows, magnets and barriers, counts the
 * empty cells entered and calls LevelComplete once that count reaches the stage total. An idle
 * timer makes players blink, and the Playing property switches InputManager on and off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;


public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Counts entries into cells coded E, BH or BV, and is compared with currentStage.qtyEmptyFloor
	/// after each step. LevelComplete pushes it one past the target so completion fires only once.
	/// </summary>
	public int qtyEmptyFloorStepped;

	public Stage currentStage;
	public UILabel labelCurrentIndex;
	public AnimationCurve movementCurve;
	public AnimationCurve steppedFloorCurve;

	/// <summary>
	/// Reallocated to height by width on every SetMovements call, so its contents last for one
	/// swipe only.
	/// </summary>
	public int[,] playerIdInStageFloors;
	private bool moved;

	/// <summary>
	/// Backing field for Playing. Writing it directly skips the input enable and disable that the
	/// property performs.
	/// </summary>
	public bool playing;
	/// <summary>
	/// When set, LevelComplete does nothing at all.
	/// </summary>
	public bool testMode;
	/// <summary>
	/// Records each swipe's first letter into WorkshopManager.Instance.solution and sends
	/// completion to WorkshopManager instead of the normal screens.
	/// </summary>
	public bool workshopMode;
	/// <summary>
	/// When set, each swipe's direction is compared with the next letter of currentStage.solution.
	/// </summary>
	public bool solutionActive;

	/// <summary>
	/// Read only in LevelComplete to choose the extra bookkeeping for Top10 and Random stages.
	/// </summary>
	public StageType currentStageType;

	private static GameManager instance;

	public enum StageType
	{
		Normal,
		My,
		Top10,
		Random,
		Search
	}
	/// <summary>
	/// Setting true turns input on after 0.5 seconds, and setting false turns it off at once.
	/// CancelInvoke comes first so that a pending enable from an earlier true cannot switch input
	/// back on after a later false.
	/// </summary>
	public bool Playing
	{
		get
		{
			return playing;
		}
		set
		{
			playing = value;

            CancelInvoke("EnableInputManager");
            if (playing)
                Invoke("EnableInputManager", 0.5f);
            else
                InputManager.Instance.enabled = false;
		}
	}
    void EnableInputManager()
    {
        InputManager.Instance.enabled = true;
    }
	/// <summary>
	/// Awake normally fills instance. The FindObjectOfType fallback covers any access that happens
	/// before Awake has run.
	/// </summary>
	public static GameManager Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<GameManager>();

			return instance;
		}
	}

	/// <summary>
	/// A one-slot buffer for a swipe that arrives while players are still sliding. A newer swipe
	/// overwrites an older one, and Update consumes it once every player has finished.
	/// </summary>
	private string nextMove;

	public static float playerMoveSpeed = 1450f;
	public static float animationTime = 0.2f;

	/// <summary>
	/// Seconds since the last move, advanced in whole steps by AddIdleTime.
	/// </summary>
	float idleTime;

	/// <summary>
	/// Caps the frame rate at 60 and registers this object as the singleton before any Start runs.
	/// </summary>
	void Awake()
	{
		Application.targetFrameRate = 60;
		instance = this;
	}

	/// <summary>
	/// Goes through the property so InputManager is disabled until some other code sets Playing to
	/// true.
	/// </summary>
	void Start()
	{
		Playing = false;
	}

	/// <summary>
	/// An empty dir comes from a swipe angle that matches no direction, and it is dropped. If any
	/// player is still trying to move, the direction is only buffered. Otherwise the swipe starts
	/// at once and the idle timer restarts.
	/// </summary>
	public void Move(string dir)
	{
		if (dir == string.Empty)
			return;

		bool havePlayerTryingMove = HavePlayersTryingMove(currentStage.players);

		if (!havePlayerTryingMove)
		{
			nextMove = string.Empty;

			if (dir == "right")
			{
				ScreenManager.Instance.screenIngame.KillTutorialHand();
			}

			SetMovements(currentStage.players, dir);

			StartIdle();
		}
		else
		{
			nextMove = dir;
		}

	}

	/// <summary>
	/// CancelInvoke stops an older tick chain first, because two chains would advance idleTime
	/// twice as fast.
	/// </summary>
	public void StartIdle()
	{
		idleTime = 0f;
		CancelInvoke("AddIdleTime");
		Invoke("AddIdleTime", 1f);
	}

	/// <summary>
	/// Re-arms itself every second, and the threshold is drawn again on each tick. Because idleTime
	/// is a whole number, the blink can never fire at 2 seconds (2 &lt; 2.5). It fires at 3 if the
	/// draw is at most 3, and otherwise at 4 or 5.
	/// </summary>
	void AddIdleTime()
	{
		idleTime += 1f;
		if (idleTime >= Random.Range(2.5f, 5f))
		{
			for (int i = 0; i < currentStage.players.Count; i++)
			{
				StartCoroutine(PlayerBlink(currentStage.players[i]));
			}

			idleTime = 0f;
		}

		Invoke("AddIdleTime", 1f);
	}

	/// <summary>
	/// The random delay of 0 to 1.5 seconds staggers the players so they do not all blink together.
	/// </summary>
	IEnumerator PlayerBlink(Player player)
	{
		yield return new WaitForSeconds(Random.Range(0f, 1.5f));
		player.playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Blink);
	}


	/// <summary>
	/// Scratch results for a single TryMove step. TryMove replaces all three with new instances at
	/// its start, the helpers fill them in, and they are passed to the player's move call and read
	/// again at the end to chain follow-up moves.
	/// </summary>
	PortalMove portalMove;
	DirectionalArrowMove directionalArrowMove;
	MagnetMove magnetMove;

	/// <summary>
	/// Finds the partner portal of the entered cell. A portal move is recorded only when the exit
	/// cell has no player; otherwise portalMove stays as TryMove reset it.
	/// </summary>
	void MoveToPortal(Player player, int indexVertical, int indexHorizontal, string dir)
	{
		Portal exitPortal = currentStage.portals[indexVertical, indexHorizontal].otherPortal;

		if(!currentStage.stageFloorsInfo[exitPortal.indexVertical, exitPortal.indexHorizontal].havePlayer)
		portalMove = new PortalMove(exitPortal, dir);
	}

	/// <summary>
	/// Maps an arrow cell code to its direction and stores the result in directionalArrowMove. An
	/// unmatched code gives an empty direction.
	/// </summary>
	void MoveDirectionalArrow(string currentIndex)
	{
		string dir = string.Empty;

		switch(currentIndex)
		{
			case "DD":
			dir = "down";
					break;
			case "DL":
			dir = "left";
				break;
			case "DU":
			dir = "up";
				break;
			case "DR":
			dir = "right";
				break;
		}

		directionalArrowMove = new DirectionalArrowMove(dir);
	}

	/// <summary>
	/// Uses the same mapping as MoveDirectionalArrow but returns the direction instead of storing
	/// it.
	/// </summary>
	string GetDirectionalArrowDir(string currentIndex)
	{
		string dir = string.Empty;

		switch(currentIndex)
		{
			case "DD":
			dir = "down";
					break;
			case "DL":
			dir = "left";
				break;
			case "DU":
			dir = "up";
				break;
			case "DR":
			dir = "right";
				break;
		}

		return dir;
	}

	/// <summary>
	/// Row indices grow downward, so the cell below is at indexVertical + 1. The bounds check keeps
	/// the bottom row from reading past the grid.
	/// </summary>
	bool HaveMagnetDown(int indexVertical, int indexHorizontal)
	{
		bool hasMagnet = false;
		if (indexVertical + 1 < currentStage.height)
		{
			if (currentStage.stageFloorsInfo[indexVertical + 1, indexHorizontal].value == "M")
			{
				hasMagnet = true;
			} 
		}

		return hasMagnet;
	}

	bool HaveMagnetUp(int indexVertical, int indexHorizontal)
	{
		bool hasMagnet = false;
		if (indexVertical - 1 >= 0)
		{
			if (currentStage.stageFloorsInfo[indexVertical - 1, indexHorizontal].value == "M")
			{
				hasMagnet = true;
			} 
		}

		return hasMagnet;
	}

	/// <summary>
	/// Checks above and then below the given cell, so if both hold a magnet, "down" wins. The check
	/// is skipped while a portal move is recorded, because the player leaves through the exit. It
	/// also sets magnetMove as a side effect whenever it returns true.
	/// </summary>
	bool HaveMagnetVertical(int indexVertical, int indexHorizontal)
	{
		string dir = string.Empty;

		if (!portalMove.hasPortal)
		{
			if (indexVertical - 1 >= 0)
			{
				if (currentStage.stageFloorsInfo[indexVertical - 1, indexHorizontal].value == "M")
				{
					dir = "up";
				} 
			}

			if (indexVertical + 1 < currentStage.height)
			{
				if (currentStage.stageFloorsInfo[indexVertical + 1, indexHorizontal].value == "M")
				{
					dir = "down";
				} 
			}

			if(dir != string.Empty)
			magnetMove = new MagnetMove(dir);
		}

		return dir != string.Empty;
	}

	bool HaveMagnetLeft(int indexVertical, int indexHorizontal)
	{
		bool hasMagnet = false;
		if (indexHorizontal - 1 >= 0)
		{
			if (currentStage.stageFloorsInfo[indexVertical, indexHorizontal - 1].value == "M")
			{
				hasMagnet = true;
			} 
		}

		return hasMagnet;
	}

	bool HaveMagnetRight(int indexVertical, int indexHorizontal)
	{
		bool hasMagnet = false;
		if (indexHorizontal + 1 < currentStage.width)
		{
			if (currentStage.stageFloorsInfo[indexVertical, indexHorizontal + 1].value == "M")
			{
				hasMagnet = true;
			} 
		}

		return hasMagnet;
	}

	/// <summary>
	/// Checks left and then right, so right wins when both hold a magnet. With a portal recorded,
	/// dir stays empty, so magnetMove is not set and the result is false.
	/// </summary>
	bool HaveMagnetHorizontal(int indexVertical, int indexHorizontal)
	{
		string dir = string.Empty;

		if (!portalMove.hasPortal)
		{
			if (indexHorizontal - 1 >= 0)
			{
				if (currentStage.stageFloorsInfo[indexVertical, indexHorizontal - 1].value == "M")
				{
					dir = "left";
				} 
			}

			if (indexHorizontal + 1 < currentStage.width)
			{
				if (currentStage.stageFloorsInfo[indexVertical, indexHorizontal + 1].value == "M")
				{
					dir = "right";
				} 
			}
		}

		if(dir != string.Empty)
			magnetMove = new MagnetMove(dir);

		return dir != string.Empty;

	}

	bool IsDirectionalArrow(string currentIndex)
	{
		return currentIndex == "DD" || currentIndex == "DL" || currentIndex == "DU" || currentIndex == "DR";
	}

	bool IndexIsBlocked(string currentIndex)
	{
		return currentIndex == "FS" || currentIndex == "N" ||currentIndex == "B";
	}

	/// <summary>
	/// Horizontal motion is blocked by walls (FS, N, B), by a BV target, or when the player is
	/// standing on BV. A BV cell therefore cannot be entered or left sideways. Because FS is a
	/// wall, every stepped cell blocks later moves.
	/// </summary>
	bool IndexIsBlockedHorizontal(string currentIndex, Player player)
	{
		return currentIndex == "FS" || currentIndex == "N" ||currentIndex == "B" || currentIndex == "BV" || currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].value == "BV";
	}

	/// <summary>
	/// The vertical counterpart: a BH target, or standing on BH, blocks up and down moves.
	/// </summary>
	bool IndexIsBlockedVertical(string currentIndex, Player player)
	{
		return currentIndex == "FS" || currentIndex == "N" ||currentIndex == "B" || currentIndex == "BH" || currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].value == "BH";
	}


	string originalMovementDirection = string.Empty;
	/// <summary>
	/// Shared by all players. Only the first successful step of each swipe plays the slide sound
	/// and sets movingDirection; Update resets the flag when the swipe ends.
	/// </summary>
	bool firstMove = true;
	/// <summary>
	/// Attempts one step of one cell for player in dir. Update passes changeDirection false because
	/// SetMovements has already inverted nextMove for inverted players. For example, a swipe
	/// "right" becomes nextMove "left", and the mapping below turns it back into originalDirection
	/// "right". That recovered direction is used for the workshop and solution checks.
	/// </summary>
	public void TryMove(Player player, string dir, bool changeDirection = true, bool moveByInput = true)
	{
		// Update skips players whose moving flag is set, so this keeps the player out of the
		// following frames' calls.
		player.moving = true;

		//Inverte o controle para o player que é do tipo que recebe o controle invertido
		string originalDirection = dir;
		if (player.type == Player.Type.ReceivedControllerInverted)
		{
			switch (dir)
			{
				case "right":
					{
						originalDirection = "left";
						break;
					}
				case "left":
					{
						originalDirection = "right";
						break;
					}
				case "up":
					{
						originalDirection = "down";
						break;
					}
				case "down":
					{
						originalDirection = "up";
						break;
					}
			}
		}


		if (changeDirection)
		{
			if (player.type == Player.Type.ReceivedControllerInverted)
			{
				switch (dir)
				{
					case "right":
						{
							dir = "left";
							break;
						}
					case "left":
						{
							dir = "right";
							break;
						}
					case "up":
						{
							dir = "down";
							break;
						}
					case "down":
						{
							dir = "up";
							break;
						}
				}	
			}
		}

		// Saves the starting cell before the switch changes the player's indices. The origin is
		// animated and cleared after the step.
		int[] indexes = new int[2];

		indexes[0] = player.indexVertical;
		indexes[1] = player.indexHorizontal;

		bool moved = false;

		// New instances on each step, so that a portal, arrow or magnet from the previous step
		// does not carry over.
		portalMove = new PortalMove();
		directionalArrowMove = new DirectionalArrowMove();
		magnetMove = new MagnetMove();

		// Set when a bump happens next to a magnet. The collision animation is then given the
		// magnet's direction instead of playing the plain bump.
		bool collisionByMagnet = false;

		// A cell that is still empty, or a barrier, gets its stepped-floor visual enabled before
		// the move. Near the end of this method it is disabled again if the player did not leave.
		if (player.CurrentStageFloorString() == "E" || player.IsOnBarrier())
		{
			currentStage.steppedFloors[player.indexVertical, player.indexHorizontal].Enable();
		}

		switch (dir)
		{
			// All four cases share one pattern: a bounds check; a blocked or occupied target
			// causing a bump; marking the origin FS; refusing to leave a magnet cell after the
			// first step; the step itself; counting cells; and then portal, magnet and arrow
			// resolution on the destination.
			case "left":
				{
					int index = player.indexHorizontal - 1;

					if (player.indexHorizontal > 0)
					{
						string currentIndex = currentStage.stageFloorsInfo[player.indexVertical, index].value;

						if (IndexIsBlockedHorizontal(currentIndex, player) || currentStage.stageFloorsInfo[player.indexVertical, index].havePlayer)
						{
							// Magnet priority for a left bump is right, then up, then down, and
							// only the first match is animated.
							if (currentStage.haveMagnet)
							{
								if (HaveMagnetRight(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Left, "right");
								}

								else if (HaveMagnetUp(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Left, "up");
								}

								else if (HaveMagnetDown(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Left, "down");
								}
							}

							// Bumping into an already stepped cell also animates that cell.
							if (currentIndex == "FS" && !moved)
							{
								currentStage.steppedFloors[player.indexVertical, index].CollisionAnimationHorizontal(player, UIWidget.Pivot.Left);
							}

							if (!collisionByMagnet)
							{
								player.CollisionAnimation(UIWidget.Pivot.Left);
							}
						}

						else
						{
							// Leaving an empty or barrier cell turns it into FS, which later
							// counts as a wall, so each cell can be crossed only once.
							if (player.CurrentStageFloorString() == "E" || player.IsOnBarrier())
							{
								currentStage.steppedFloors[player.indexVertical, player.indexHorizontal].Animate(1, dir);
								currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].value = "FS";
							}

							// A player standing on a magnet after at least one step this swipe
							// stays there and bumps. With qtyMoves at 0, meaning the swipe started
							// on the magnet, it may leave.
							if (player.CurrentStageFloorString() == "M" && player.qtyMoves != 0)
							{
								player.CollisionAnimation(UIWidget.Pivot.Left);
								moved = false;
							}

							else
							{
								player.qtyMoves += 1;
								// Moves occupancy: the origin is freed, and the destination is
								// claimed unless it is a portal cell.
								currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].havePlayer = false;
								if (currentIndex != "P")
								{
									currentStage.stageFloorsInfo[player.indexVertical, index].SetPlayerInFloor(player);
								}

								moved = true;
								// Only entries into E, BH or BV count toward completion.
								if (currentIndex == "E" || currentIndex == "BH" || currentIndex == "BV")
								{
									qtyEmptyFloorStepped++;
								}

								if(currentIndex == "P")
								{
									MoveToPortal(player, player.indexVertical, index, dir);
								}

								// The arrow is applied only when neither magnet check fires on the
								// destination. Both checks can set magnetMove, and && skips the
								// second check once the first has set it. The cell to the right of
								// the destination is the origin, so it is not checked.
								if(!HaveMagnetVertical(player.indexVertical, index) &&!HaveMagnetLeft(player.indexVertical, index))
								if(IsDirectionalArrow(currentIndex))
								{
									MoveDirectionalArrow(currentIndex);
								}
							}
						}
					}

					else
					{
						// At the left edge there is no target cell. A magnet on the right pulls
						// the bump toward it.
						if (!HaveMagnetRight(player.indexVertical, player.indexHorizontal))
						{
							player.CollisionAnimation(UIWidget.Pivot.Left);
						}

						else
						{
							player.CollisionAnimation(UIWidget.Pivot.Left, "right");
						}
					}

					if (moved)
					{
						// Moves exactly one cell to the left in local space. For example, with
						// spriteSizeWithSpace 100 and x 250, posX becomes 150. It is computed
						// before indexHorizontal is updated so that the difference is still 1.
						var posX = player.cachedTransform.localPosition.x - StageManager.Instance.spriteSizeWithSpace * (player.indexHorizontal - index);
						player.MoveHorizontal(posX, UIWidget.Pivot.Left, portalMove, directionalArrowMove, magnetMove, dir);

						// Without a portal the player takes the target index. With a portal, both
						// indices jump to the exit portal.
						if (!portalMove.hasPortal)
						{
							player.indexHorizontal = index;
						}

						else
						{
							player.indexHorizontal = portalMove.targetPortal.indexHorizontal;
							player.indexVertical = portalMove.targetPortal.indexVertical;
						}
					}

					break;		
				}

			case "right":
				{
					int index = player.indexHorizontal + 1;

					if (player.indexHorizontal < currentStage.width - 1)
					{
						string currentIndex = currentStage.stageFloorsInfo[player.indexVertical, index].value;
						if (IndexIsBlockedHorizontal(currentIndex, player) || currentStage.stageFloorsInfo[player.indexVertical, index].havePlayer)
						{
							if (currentStage.haveMagnet)
							{
								// A mirror of the left case: magnet priority is left, then up,
								// then down.
								if (HaveMagnetLeft(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Right, "left");

								}

								else if (HaveMagnetUp(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Right, "up");
								}
								else if (HaveMagnetDown(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Right, "down");
								}
							}

							if (currentIndex == "FS" && !moved)
							{
								currentStage.steppedFloors[player.indexVertical, index].CollisionAnimationHorizontal(player, UIWidget.Pivot.Right);
							}

							if (!collisionByMagnet)
							{
								player.CollisionAnimation(UIWidget.Pivot.Right);
							}
						}

						else
						{
							if (player.CurrentStageFloorString() == "E" || player.IsOnBarrier())
							{
								currentStage.steppedFloors[player.indexVertical, player.indexHorizontal].Animate(1, dir);
								currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].value = "FS";
							}

							if (player.CurrentStageFloorString() == "M" && player.qtyMoves != 0)
							{
								player.CollisionAnimation(UIWidget.Pivot.Right);
								moved = false;
							}

							else
							{
								player.qtyMoves+=1;

								currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].havePlayer = false;
								if (currentIndex != "P")
								{
									currentStage.stageFloorsInfo[player.indexVertical, index].SetPlayerInFloor(player);
								}

								moved = true;
								if (currentIndex == "E" || currentIndex == "BH" || currentIndex == "BV")
								{
									qtyEmptyFloorStepped++;
								}

								if(currentIndex == "P")
								{
									MoveToPortal(player, player.indexVertical, index, dir);
								}

								// As in the left case, but the ahead check looks to the right of
								// the destination.
								if(!HaveMagnetVertical(player.indexVertical, index) && !HaveMagnetRight(player.indexVertical, index))
								if(IsDirectionalArrow(currentIndex))
								{
									MoveDirectionalArrow(currentIndex);
								}
							}
						}
					}

					else
					{
						if (!HaveMagnetLeft(player.indexVertical, player.indexHorizontal))
						{
							player.CollisionAnimation(UIWidget.Pivot.Right);
						}

						else
						{
							player.CollisionAnimation(UIWidget.Pivot.Right, "left");
						}
					}

					if (moved)
					{
						// Adds one cell width. For example, x 150 with spacing 100 gives 250.
						var posX = player.cachedTransform.localPosition.x + StageManager.Instance.spriteSizeWithSpace * (index - player.indexHorizontal);
						player.MoveHorizontal(posX, UIWidget.Pivot.Right, portalMove, directionalArrowMove, magnetMove, dir);

						if (!portalMove.hasPortal)
						{
							player.indexHorizontal = index;
						}

						else
						{
							player.indexHorizontal = portalMove.targetPortal.indexHorizontal;
							player.indexVertical = portalMove.targetPortal.indexVertical;
						}
					}

					break;

				}

			case "up":
				{
					int index = player.indexVertical - 1;

					if (player.indexVertical > 0)
					{
						string currentIndex = currentStage.stageFloorsInfo[index, player.indexHorizontal].value;

						if (IndexIsBlockedVertical(currentIndex, player) || currentStage.stageFloorsInfo[index, player.indexHorizontal].havePlayer)
						{
							if (currentStage.haveMagnet)
							{
								// Magnet priority for an up bump is down, then left, then right.
								if (HaveMagnetDown(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Top, "down");
								}

								else if(HaveMagnetLeft(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Top, "left");
								}
								else if(HaveMagnetRight(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Top, "right");
								}

							}
							if (currentIndex == "FS" && !moved)
							{
								currentStage.steppedFloors[index, player.indexHorizontal].CollisionAnimationVertical(player, UIWidget.Pivot.Top);
							}
							if (!collisionByMagnet)
							{
								player.CollisionAnimation(UIWidget.Pivot.Top);
							}
						}

						else
						{
							if (player.CurrentStageFloorString() == "E" || player.IsOnBarrier())
							{
								currentStage.steppedFloors[player.indexVertical, player.indexHorizontal].Animate(1, dir);
								currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].value = "FS";
							}

							if (player.CurrentStageFloorString() == "M" && player.qtyMoves != 0)
							{
								player.CollisionAnimation(UIWidget.Pivot.Top);
								moved = false;
							}

							else
							{
								player.qtyMoves +=1;

								currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].havePlayer = false;
								if (currentIndex != "P")
								{
									currentStage.stageFloorsInfo[index, player.indexHorizontal].SetPlayerInFloor(player);
								}

								moved = true;
								if (currentIndex == "E" || currentIndex == "BH" || currentIndex == "BV")
								{
									qtyEmptyFloorStepped++;
								}

								if(currentIndex == "P")
								{
									MoveToPortal(player, index, player.indexHorizontal, dir);
								}

								// Above the destination is the cell ahead, and below it is the
								// origin, which is not checked.
								if(!HaveMagnetHorizontal(index, player.indexHorizontal) && !HaveMagnetUp(index, player.indexHorizontal))
								if(IsDirectionalArrow(currentIndex))
								{
									MoveDirectionalArrow(currentIndex);
								}
							}
						}
					}

					else
					{
						if (!HaveMagnetDown(player.indexVertical, player.indexHorizontal))
						{
							player.CollisionAnimation(UIWidget.Pivot.Top);
						}

						else
						{
							player.CollisionAnimation(UIWidget.Pivot.Top, "down");
						}
					}

					if (moved)
					{
						// Local y grows upward, so moving up adds one cell height. For example, y
						// 0 with spacing 100 gives 100.
						var posY = player.cachedTransform.localPosition.y + StageManager.Instance.spriteSizeWithSpace * (player.indexVertical - index);
						player.MoveVertical(posY, UIWidget.Pivot.Top, portalMove, directionalArrowMove, magnetMove, dir);

						if (!portalMove.hasPortal)
						{
							player.indexVertical = index;
						}

						else
						{
							player.indexHorizontal = portalMove.targetPortal.indexHorizontal;
							player.indexVertical = portalMove.targetPortal.indexVertical;
						}
					}

					break;

				}

			case "down":
				{
					int index = player.indexVertical + 1;

					if (player.indexVertical < currentStage.height - 1)
					{
						string currentIndex = currentStage.stageFloorsInfo[index, player.indexHorizontal].value;
						if (IndexIsBlockedVertical(currentIndex, player) || currentStage.stageFloorsInfo[index, player.indexHorizontal].havePlayer)
						{
							if (currentStage.haveMagnet)
							{
								// Magnet priority for a down bump is up, then left, then right.
								if (HaveMagnetUp(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Bottom, "up");
								}

								else if(HaveMagnetLeft(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Bottom, "left");
								}
								else if(HaveMagnetRight(player.indexVertical, player.indexHorizontal))
								{
									collisionByMagnet = true;
									player.CollisionAnimation(UIWidget.Pivot.Bottom, "right");
								}

							}

							if (currentIndex == "FS" && !moved)
							{
								currentStage.steppedFloors[index, player.indexHorizontal].CollisionAnimationVertical(player, UIWidget.Pivot.Bottom);
							}
							if (!collisionByMagnet)
							{
								player.CollisionAnimation(UIWidget.Pivot.Bottom);
							}
						}
						else
						{
							if (player.CurrentStageFloorString() == "E" || player.IsOnBarrier())
							{
								currentStage.steppedFloors[player.indexVertical, player.indexHorizontal].Animate(1, dir);
								currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].value = "FS";
							}

							if (player.CurrentStageFloorString() == "M" && player.qtyMoves != 0)
							{
								player.CollisionAnimation(UIWidget.Pivot.Bottom);
								moved = false;
							}
							else
							{
								player.qtyMoves+=1;

								currentStage.stageFloorsInfo[player.indexVertical, player.indexHorizontal].havePlayer = false;
								if (currentIndex != "P")
								{
									currentStage.stageFloorsInfo[index, player.indexHorizontal].SetPlayerInFloor(player);
								}

								moved = true;
								if (currentIndex == "E" || currentIndex == "BH" || currentIndex == "BV")
								{
									qtyEmptyFloorStepped++;
								}

								if(currentIndex == "P")
								{
									MoveToPortal(player, index, player.indexHorizontal, dir);
								}

								if(!HaveMagnetHorizontal(index, player.indexHorizontal) && !HaveMagnetDown(index, player.indexHorizontal))
								if(IsDirectionalArrow(currentIndex))
								{
									MoveDirectionalArrow(currentIndex);
								}

							}
						}
					}
					else
					{
						if(!HaveMagnetUp(player.indexVertical, player.indexHorizontal))
						{
							player.CollisionAnimation(UIWidget.Pivot.Bottom);
						}

						else
						{
							player.CollisionAnimation(UIWidget.Pivot.Bottom, "up");
						}
					}

					if (moved)
					{
						// Subtracts one cell height. For example, y 100 with spacing 100 gives 0.
						var posY = player.cachedTransform.localPosition.y - StageManager.Instance.spriteSizeWithSpace * (index - player.indexVertical) ;
						player.MoveVertical(posY, UIWidget.Pivot.Bottom, portalMove, directionalArrowMove, magnetMove, dir);

						if (!portalMove.hasPortal)
						{
							player.indexVertical = index;
						}

						else
						{
							player.indexHorizontal = portalMove.targetPortal.indexHorizontal;
							player.indexVertical = portalMove.targetPortal.indexVertical;
						}



					}

					break;
				}
		}

		if (moved)
		{

			if (firstMove)
			{
				// The pitch varies between 0.9 and 1.1 so repeated slides do not sound identical.
				float pitch = Random.Range(0.9f, 1.1f);
				SoundManager.PlaySFX("slide", false, 0f, float.MaxValue, pitch);
				player.movingDirection = dir;
				firstMove = false;
			}
			// Read after the step, so an origin that was E has already become FS and is animated
			// too.
			string startCellValue = currentStage.stageFloorsInfo[indexes[0], indexes[1]].value;
			if (startCellValue == "E" || startCellValue == "PN" || startCellValue == "PI" || startCellValue == "FS")
			{
				currentStage.steppedFloors[indexes[0], indexes[1]].Animate(1, dir);
			}

		
			// Uses equality and then increments, so later steps in the same swipe cannot trigger
			// it again. For example, with qtyEmptyFloor 12, the twelfth entry completes the level
			// and the count becomes 13.
			if (qtyEmptyFloorStepped == currentStage.qtyEmptyFloor)
			{
				LevelComplete();
				qtyEmptyFloorStepped += 1;
			}

			currentStage.stageFloorsInfo[indexes[0], indexes[1]].havePlayer = false;

			// Appends one letter per swipe. A "right" swipe adds 'r'. solutionAdded is reset in
			// SetMovements.
			if (workshopMode && moveByInput && !solutionAdded)
			{
				WorkshopManager.Instance.solution += originalDirection[0].ToString();
				solutionAdded = true;
			}

			// Checks once per swipe by comparing the first letter with the expected solution
			// character at the screen's indexSolution.
			if (solutionActive && !solutionMovementChecked)
			{
				solutionMovementChecked = true;
				if (originalDirection[0] == currentStage.solution[ScreenManager.Instance.screenIngame.indexSolution])
				{
					ScreenManager.Instance.screenIngame.NextSolution();
				}

				else
				{
					ScreenManager.Instance.screenIngame.WrongMoveSolution();
				}

			}
		}

		// The stepped visual under the player is turned off only when the player is not about to
		// be carried on by a portal, arrow or magnet.
		if (!portalMove.hasPortal)
		if (player.CurrentStageFloorString() != "P")
		if (!directionalArrowMove.hasDirectionalArrow)
		if(!IsDirectionalArrow(player.CurrentStageFloorString()))
		if(player.CurrentStageFloorString() != "M")
		{
			currentStage.steppedFloors[player.indexVertical, player.indexHorizontal].Disable();
		}

		// Arrow and magnet moves hand the player a new direction through WillMove, and Update
		// picks it up on a later frame. At most one of the two blocks runs, because the arrow is
		// only read when both magnet checks came back false.
		if (directionalArrowMove.hasDirectionalArrow)
		{
			player.movingDirection = string.Empty;
			WillMove(player, directionalArrowMove.moveDirection);

		}

		if (magnetMove.hasMagnet)
		{
			player.movingDirection = string.Empty;
			WillMove(player, magnetMove.moveDirection);
		}

		// Shows the position 1-based as column x row. For example, row 0 and column 2 gives "3x1".
		labelCurrentIndex.text = (player.indexHorizontal + 1).ToString() + "x" + (player.indexVertical + 1);
	}

	/// <summary>
	/// Scans from the player along dir and sets player.nextMove to dir if any cell on that line is
	/// not blocked, ignoring occupancy; otherwise nextMove is empty. Setting index to -1 or 999
	/// ends the loop at the first open cell, which assumes the grid is smaller than 999 cells per
	/// side.
	/// </summary>
	public void WillMove(Player player, string dir)
	{
		string playerDir = string.Empty;

		switch (dir)
		{
			case "left":
				{
					for (int index = player.indexHorizontal - 1; index >= 0; index--)
					{
						string currentIndex = currentStage.stageFloorsInfo[player.indexVertical, index].value;

						if (!IndexIsBlockedHorizontal(currentIndex, player))
						{
							playerDir = dir;
							index = -1;
						}
					}
					break;		
				}

			case "right":
				{
					for (int index = player.indexHorizontal + 1; index < currentStage.width; index++)
					{
						string currentIndex = currentStage.stageFloorsInfo[player.indexVertical, index].value;

						if (!IndexIsBlockedHorizontal(currentIndex, player))
						{
							playerDir = dir;
							index = 999;
						}
					}
					break;

				}

			case "up":
				{
					for (int index = player.indexVertical - 1; index >= 0; index--)
					{
						string currentIndex = currentStage.stageFloorsInfo[index, player.indexHorizontal].value;

						if (!IndexIsBlockedVertical(currentIndex, player))
						{
							playerDir = dir;
							index = -1;
						}
					}
					break;

				}

			case "down":
				{
					for (int index = player.indexVertical + 1; index < currentStage.height; index++)
					{
						string currentIndex = currentStage.stageFloorsInfo[index, player.indexHorizontal].value;

						if (!IndexIsBlockedVertical(currentIndex, player))
						{
							playerDir = dir;
							index = 999;
						}
					}
					break;
				}
		}

		player.nextMove = playerDir;
	}
	/// <summary>
	/// Returns true only if no player has moving set, and also returns true for an empty list.
	/// </summary>
	bool AllPlayersStopped(List<Player> players)
	{
		bool allStopped = true;

		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].moving)
			{
				allStopped = false;
			}
		}

		return allStopped;
	}

	/// <summary>
	/// Returns true if any player has tryingMove set, and false for an empty list.
	/// </summary>
	bool HavePlayersTryingMove(List<Player> players)
	{
		bool anyTryingMove = false;

		for (int i = 0; i < players.Count; i++)
		{
			if (players[i].tryingMove)
			{
				anyTryingMove = true;
			}
		}

		return anyTryingMove;
	}


	/// <summary>
	/// Tells Update whether a swipe is in progress. SetMovements sets it, and Update clears it once
	/// no player is trying to move.
	/// </summary>
	public bool checkMove;

	bool solutionAdded;
	bool solutionMovementChecked;

	/// <summary>
	/// Starts a swipe: per-swipe flags are reset, each player gets the swipe direction as nextMove
	/// (inverted for inverted players), its step count is zeroed and it is marked as trying to
	/// move. The inversion reads currentStage.players[i], which matches players because every
	/// caller here passes currentStage.players.
	/// </summary>
	public void SetMovements(List<Player> players, string dir)
	{
		solutionAdded = false;
		solutionMovementChecked = false;

		playerIdInStageFloors = new int[currentStage.height, currentStage.width];

		originalMovementDirection = dir;

		for (int i = 0; i < players.Count; i++)
		{
			var playerMoviment = dir;
			if (currentStage.players[i].type == Player.Type.ReceivedControllerInverted)
			{
				switch (playerMoviment)
				{
					case "right":
						{
							playerMoviment = "left";
							break;
						}
					case "left":
						{
							playerMoviment = "right";
							break;
						}
					case "up":
						{
							playerMoviment = "down";
							break;
						}
					case "down":
						{
							playerMoviment = "up";
							break;
						}
				}	
			}

			players[i].indexHorizontalTemp = players[i].indexHorizontal;
			players[i].indexVerticalTemp = players[i].indexVertical;

			players[i].nextMove = playerMoviment;
			players[i].qtyMoves = 0;
			players[i].moving = false;
			players[i].tryingMove = true;

			// Every player is registered in its cell before any step runs, so the first player to
			// step already sees the others as occupied cells.
			currentStage.stageFloorsInfo[players[i].indexVertical, players[i].indexHorizontal].SetPlayerInFloor(players[i]);
		}

		checkMove = true;
	}

	/// <summary>
	/// While a swipe runs, each idle player that is still trying gets one TryMove per frame. When
	/// none is trying, the swipe ends, firstMove is reset and any buffered direction starts a new
	/// swipe.
	/// </summary>
	void Update()
	{
		if (!checkMove)
			return;

		if (HavePlayersTryingMove(currentStage.players))
		{
			for (int i = 0; i < currentStage.players.Count; i++)
			{
				if (currentStage.players[i].tryingMove)
				{
					if (!currentStage.players[i].moving)
					{
						TryMove(currentStage.players[i], currentStage.players[i].nextMove, false, true);
					}	
				}
			}
		}

		else
		{
			firstMove = true;
			checkMove = false;

			if (nextMove != string.Empty)
			{
				SetMovements(currentStage.players, nextMove);
				StartIdle();
				nextMove = string.Empty;
			}

		}
	}

	/// <summary>
	/// Test mode skips everything, and workshop mode only asks WorkshopManager whether the stage
	/// can be saved. Normal play counts the play, loads an interstitial on the first play when ads
	/// are enabled, and stops input. Top10 and Random stages get their own bookkeeping, with a skin
	/// unlocked once the random-completion threshold is reached. Finally the level-complete screen
	/// is shown and the next stage is unlocked.
	/// </summary>
	void LevelComplete()
	{
		if (!testMode)
		{
			if(!workshopMode)
			{

				SaveManager.Instance.qtyPlays++;
				if (SaveManager.Instance.qtyPlays == 1 && !SaveManager.Instance.adsDisabled)
				{
					AdsManager.Instance.LoadInterstitial();
				}

				Playing = false;
				if (currentStageType == StageType.Top10)
				{
					ScreenManager.Instance.screenWorkshop.currentButtonTop10.SetCompleted();
				}
				if (currentStageType == StageType.Random)
				{
					SaveManager.Instance.qtyRandomCompleted++;

					if(!StageManager.Instance.playerSkins[StoreManager.skinRandomLevels].unlocked &&  SaveManager.Instance.qtyRandomCompleted >= StoreManager.qtyRandomCompletedNeeded)
					{
						StoreManager.Instance.UnlockAchievementSkin(StoreManager.skinRandomLevels, true);
					}
				}
				ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenLevelComplete);
				ScreenManager.Instance.screenStageSelect.UnlockNextStage();
			}
			else
			{
				WorkshopManager.Instance.CanSaveStage();
			}

		}
	}
}
