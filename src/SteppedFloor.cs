using DG.Tweening;
using UnityEngine;

/// <summary>
/// The mark a character leaves on a floor cell: its sprite fills in, in the direction of the move,
/// once the character has left the cell, and is hidden while a character stands on it.
/// </summary>
public class SteppedFloor : MonoBehaviour
{
    public Transform cachedTransform;
    public UISprite sprite;

    public void Initialize(Vector2 pos)
    {
        cachedTransform.localPosition = pos;
        cachedTransform.localEulerAngles = Vector3.zero;
        sprite.fillAmount = 0f;
        sprite.enabled = true;
    }

    public void Enable()
    {
        sprite.enabled = true;
    }

    public void Disable()
    {
        sprite.enabled = false;
    }

    /// <summary>
    /// Turns the sprite so that the fill grows from the side the character left by.
    /// </summary>
    public void Animate(int value, string dir)
    {
        switch (dir)
        {
            case "right":
                cachedTransform.localEulerAngles = Vector3.zero;
                break;
            case "up":
                cachedTransform.localEulerAngles = new Vector3(0, 0, 90);
                break;
            case "left":
                cachedTransform.localEulerAngles = new Vector3(0, 0, 180);
                break;
            case "down":
                cachedTransform.localEulerAngles = new Vector3(0, 0, 270);
                break;
        }
        DOTween.To(() => sprite.fillAmount, x => sprite.fillAmount = x, value, GameManager.animationTime);
    }

    /// <summary>
    /// A stepped floor hit by a sliding character is squashed on the axis of the hit and springs
    /// back.
    /// </summary>
    public void CollisionAnimationHorizontal(Player player, UIWidget.Pivot pivot)
    {
        Squash(new Vector3(0.9f, 1f, 1f));
    }

    public void CollisionAnimationVertical(Player player, UIWidget.Pivot pivot)
    {
        Squash(new Vector3(1f, 0.9f, 1f));
    }

    void Squash(Vector3 scale)
    {
        cachedTransform.DOScale(scale, GameManager.animationTime / 2).OnComplete(() => cachedTransform.DOScale(Vector3.one, GameManager.animationTime / 2));
    }
}
