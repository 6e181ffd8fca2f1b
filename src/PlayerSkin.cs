using UnityEngine;

/// <summary>
/// A character skin prefab: its id is its index in StageManager.playerSkins. The anchor pair lets
/// Player squash the skin from one edge (see Player.SetPlayerAnchor).
/// </summary>
public class PlayerSkin : MonoBehaviour
{
    public int id;
    public int price;
    public bool unlocked;
    public bool achievementSkin;
    public Transform cachedTransform;
    public Transform anchorTransform;
    public Transform anchorChildTransform;
    /// <summary>
    /// One face per FaceExpression, in its order; only the current one is active.
    /// </summary>
    public GameObject[] faces;

    public enum FaceExpression
    {
        Normal,
        Blink,
        Walking,
        Scared
    }

    /// <summary>
    /// A positive time goes back to the normal face after that many seconds; -1 keeps the face.
    /// </summary>
    public void ChangeFacialExpression(FaceExpression expression, float time = 0.15f)
    {
        CancelInvoke("SetNormalFace");
        for (int i = 0; i < faces.Length; i++)
        {
            faces[i].SetActive(i == (int)expression);
        }
        if (time > 0)
        {
            Invoke("SetNormalFace", time);
        }
    }

    void SetNormalFace()
    {
        ChangeFacialExpression(FaceExpression.Normal, -1f);
    }
}
