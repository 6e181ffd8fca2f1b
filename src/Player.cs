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

    private void MoveAfterCollision(string dir)
    {
        GameManager.Instance.TryMove(this, dir);
    }

    /// <summary>
    /// Jumps straight to the target portal, then continues in the stored direction.
    /// </summary>
    private void PortalAnimation(PortalMove portalMove)
    {
        cachedTransform.localPosition = portalMove.targetPortal.cachedTransform.localPosition;
        GameManager.Instance.TryMove(this, portalMove.moveDirection);
    }

    private void DirectionalMove(string dir)
    {
        GameManager.Instance.TryMove(this, dir);
    }

    private void MagnetMove(string dir)
    {
        GameManager.Instance.TryMove(this, dir);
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
