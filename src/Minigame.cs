using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of the three event minigames: the run's score and coins, the best score, and three prizes
/// reached at prizeScores (two coin prizes, then the event's skin, or coins once the skin is owned).
/// </summary>
public abstract class Minigame : MonoBehaviour
{
    public int id;
    public int score;
    public int bestScore;
    public int earnedCoins;
    public bool newRecord;
    public int[] prizeScores = new int[3];
    public bool[] prizesReceived = new bool[3];
    public bool skinAlreadyUnlocked;
    public Color colorBackgroundTopMenu;
    public Color colorBackgroundHeightTopMenu;
    public Color colorPressed;
    public MinigameShare minigameShare;

    public void Load()
    {
        bestScore = ES2.Exists("Highscore" + id) ? ES2.Load<int>("Highscore" + id) : 0;
        for (int i = 0; i < prizesReceived.Length; i++)
        {
            prizesReceived[i] = ES2.Exists(PrizeKey(i)) && ES2.Load<bool>(PrizeKey(i));
        }
        string skinKey = "Skin" + StoreManager.skinsEvents[id - 1];
        skinAlreadyUnlocked = ES2.Exists(skinKey) && ES2.Load<bool>(skinKey);
    }

    public string PrizeKey(int prize)
    {
        return "Prize" + id + "-" + prize;
    }

    public void ResetPrizes()
    {
        for (int i = 0; i < prizesReceived.Length; i++)
        {
            prizesReceived[i] = false;
            ES2.Save(false, PrizeKey(i));
        }
    }

    /// <summary>
    /// Called again at the end of a continued run: a record set before the continue still counts.
    /// </summary>
    public void SaveHighscore()
    {
        newRecord = score > bestScore || newRecord && score == bestScore;
        if (newRecord)
        {
            bestScore = score;
            ES2.Save(bestScore, "Highscore" + id);
        }
    }

    /// <summary>
    /// Leaving in the middle of a run: nothing scheduled may go on, and a tutorial pause is lifted.
    /// </summary>
    public void Stop()
    {
        CancelInvoke();
        StopAllCoroutines();
        Time.timeScale = 1;
    }

    /// <summary>
    /// One coin for the run, paid at once, flying up from the character.
    /// </summary>
    protected void EarnCoin(UISprite spriteCoins, Transform player)
    {
        earnedCoins++;
        SaveManager.Instance.Money++;
        UISprite coin = spriteCoins.Spawn(transform);
        coin.cachedTransform.position = player.position;
        coin.cachedTransform.SetScale(1f);
        coin.alpha = 1f;
        coin.cachedTransform.DOLocalMoveY(coin.cachedTransform.localPosition.y + 80f, 0.5f);
        coin.DOFade(0f, 0.5f).OnComplete(() => coin.Recycle());
    }

    public abstract void StartGame();

    public abstract void Close();

    public abstract void Restart();

    public abstract void Continue();
}
