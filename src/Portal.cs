using UnityEngine;

/// <summary>
/// One of a stage's two portals; a character entering it leaves from otherPortal.
/// </summary>
public class Portal : MonoBehaviour
{
    public Transform cachedTransform;
    public int indexVertical;
    public int indexHorizontal;
    public Portal otherPortal;

    public void Initialize(int indexVertical, int indexHorizontal)
    {
        this.indexVertical = indexVertical;
        this.indexHorizontal = indexHorizontal;
    }
}
