using ES2Types;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// In-game player piece; its movement callbacks all go through GameManager.TryMove.
/// </summary>
public class Player : MonoBehaviour
{
    public int id;
    public int type;//0 - normal 1- inverted
    public Transform cachedTransform;
    public Transform panel;
    public int indexVertical;
    public int indexHorizontal;
    public int indexVerticalTemp;
    public int indexHorizontalTemp;
    public bool moving;
    public bool tryingMove;
    public Vector2 currentPosition;
    public string movingDirection;
    public string nextMove;
    public int qtyMoves = 0;
    public PlayerSkin playerSkin;
    public ParticleSystem particleQuestionMark;
    public BoxCollider collider;

    //Colliders
    private Vector3 scaleCollisionHorizontal = new Vector3(0.5f, 1.2f, 1.0f);
    private Vector3 scaleCollisionVertical = new Vector3(1.2f, 0.5f, 1.0f);

    /// <summary>
    /// The values of type: a normal character, or one that receives the controls inverted.
    /// </summary>
    public static class Type
    {
        public const int Normal = 0;
        public const int ReceivedControllerInverted = 1;
    }

    public void Initialize(int type, int indexVertical, int indexHorizontal, int id)
    {
        this.type = type;
        this.indexVertical = indexVertical;
        this.indexHorizontal = indexHorizontal;
        this.id = id;
        moving = false;
        tryingMove = false;
        nextMove = string.Empty;
        movingDirection = string.Empty;
        qtyMoves = 0;
        SetPlayerAnchor(UIWidget.Pivot.Center);
        playerSkin.anchorTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// Stops the character of a stage that is being replaced, so no tween of it calls back into
    /// the new stage.
    /// </summary>
    public void KillPlayer()
    {
        DOTween.Kill(this);
        moving = false;
        tryingMove = false;
    }

    /// <summary>
    /// Slides one cell; the step ends in EndStep.
    /// </summary>
    public void MoveHorizontal(float posX, UIWidget.Pivot pivot, PortalMove portalMove, DirectionalArrowMove directionalArrowMove, MagnetMove magnetMove, string dir)
    {
        float time = Mathf.Abs(posX - cachedTransform.localPosition.x) / GameManager.playerMoveSpeed;
        cachedTransform.DOLocalMoveX(posX, time).SetEase(Ease.Linear).SetId(this).OnComplete(() => EndStep(portalMove, directionalArrowMove, magnetMove, dir));
    }

    public void MoveVertical(float posY, UIWidget.Pivot pivot, PortalMove portalMove, DirectionalArrowMove directionalArrowMove, MagnetMove magnetMove, string dir)
    {
        float time = Mathf.Abs(posY - cachedTransform.localPosition.y) / GameManager.playerMoveSpeed;
        cachedTransform.DOLocalMoveY(posY, time).SetEase(Ease.Linear).SetId(this).OnComplete(() => EndStep(portalMove, directionalArrowMove, magnetMove, dir));
    }

    /// <summary>
    /// After a teleport the slide goes on from the other portal. After an arrow or a magnet,
    /// GameManager.WillMove has put the new direction in nextMove, empty when that way is blocked,
    /// which ends the slide. Otherwise the slide goes on to the next cell.
    /// </summary>
    private void EndStep(PortalMove portalMove, DirectionalArrowMove directionalArrowMove, MagnetMove magnetMove, string dir)
    {
        if (portalMove.hasPortal)
        {
            PortalAnimation(portalMove);
        }
        else if (magnetMove.hasMagnet || directionalArrowMove.hasDirectionalArrow)
        {
            if (nextMove == string.Empty)
            {
                EndMove();
            }
            else if (magnetMove.hasMagnet)
            {
                MagnetMove(nextMove);
            }
            else
            {
                DirectionalMove(nextMove);
            }
        }
        else
        {
            NextMove(dir);
        }
    }

    /// <summary>
    /// Squashes the skin against the side it hit, then ends the slide, or, when a magnet beside it
    /// pulls (dir), moves toward the magnet.
    /// </summary>
    public void CollisionAnimation(UIWidget.Pivot pivot, string dir = "")
    {
        SetPlayerAnchor(pivot);
        Vector3 scale = (pivot == UIWidget.Pivot.Left || pivot == UIWidget.Pivot.Right) ? scaleCollisionHorizontal : scaleCollisionVertical;
        playerSkin.anchorTransform.DOScale(scale, GameManager.animationTime / 2).SetId(this).OnComplete(() =>
            playerSkin.anchorTransform.DOScale(Vector3.one, GameManager.animationTime / 2).SetId(this).OnComplete(() => EndCollision(dir)));
    }

    private void EndCollision(string dir)
    {
        SetPlayerAnchor(UIWidget.Pivot.Center);
        if (dir == string.Empty)
        {
            EndMove();
        }
        else
        {
            MoveAfterCollision(dir);
        }
    }

    private void MoveAfterCollision(string dir)
    {
        GameManager.Instance.TryMove(this, dir, false);
    }

    /// <summary>
    /// Jumps straight to the target portal, then continues in the stored direction, which is
    /// already the direction on the board, so it is not inverted again.
    /// </summary>
    private void PortalAnimation(PortalMove portalMove)
    {
        cachedTransform.localPosition = portalMove.targetPortal.cachedTransform.localPosition;
        GameManager.Instance.TryMove(this, portalMove.moveDirection, false);
    }

    private void DirectionalMove(string dir)
    {
        GameManager.Instance.TryMove(this, dir, false);
    }

    private void MagnetMove(string dir)
    {
        GameManager.Instance.TryMove(this, dir, false);
    }

    /// <summary>
    /// Queues a direction and frees the player so the next move can start.
    /// </summary>
    private void NextMove(string dir)
    {
        nextMove = dir;
        moving = false;
    }

    /// <summary>
    /// 58 units is roughly half a 128-unit cell. The child gets the opposite offset so the skin
    /// stays in place visually while its pivot moves to that edge.
    /// </summary>
    private void SetPlayerAnchor(UIWidget.Pivot pivot)
    {
        Vector2 v = Vector2.zero;
        switch (pivot)
        {
            case UIWidget.Pivot.Right:
                v = new Vector2(58, 0);
                break;
            case UIWidget.Pivot.Left:
                v = new Vector2(-58, 0);
                break;
            case UIWidget.Pivot.Top:
                v = new Vector2(0, 58);
                break;
            case UIWidget.Pivot.Bottom:
                v = new Vector2(0, -58);
                break;
        }
        playerSkin.anchorTransform.localPosition = v;
        playerSkin.anchorChildTransform.localPosition = new Vector2(-v.x, -v.y);
    }

    private void EndMove()
    {
        moving = false;
        tryingMove = false;
    }

    /// <summary>
    /// Reads the game's current stage, not the workshop grid.
    /// </summary>
    public string CurrentStageFloorString()
    {
        return GameManager.Instance.currentStage.stageFloorsInfo[indexVertical, indexHorizontal].value;
    }

    public bool IsOnBarrier()
    {
        string floor = CurrentStageFloorString();
        return floor == "BH" || floor == "BV";
    }

    /// <summary>
    /// Particle size follows the board's scale, so smaller boards show smaller particles.
    /// </summary>
    public void SetParticleSize(float parentSize)
    {
        particleQuestionMark.startSize = StageManager.Instance.particleStartSpeed * parentSize;
    }
}
