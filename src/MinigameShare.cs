/*
 * Fills the share panel with a score and the current player skin. A saved skin of 999 draws a
 * random unlocked skin. The spawned skin is reused if its id matches; otherwise it is recycled and
 * the current one is spawned under player. The skin is then centred at scale 1 and the panel is
 * activated.
 */
using UnityEngine;

public class MinigameShare : MonoBehaviour {
    public UILabel labelScore;

    public Transform player;
	private PlayerSkin playerSkin;

	public void SetScreen(int score)
    {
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

		playerTemp.localPosition = Vector3.zero;
		playerTemp.SetScale(1f);
		playerTemp.gameObject.SetActive(true);
		playerSkin = playerTemp.GetComponent<PlayerSkin>();

		labelScore.text = score.ToString();
        gameObject.SetActive(true);
	}
    
}
