using System.Collections;
using DG.Tweening;
using UnityEngine;

public partial class Minigame1
{
    /// <summary>
    /// NGUI sends the press and the release on the minigame's collider: holding charges the
    /// launch (Update raises launchPower), releasing launches.
    /// </summary>
    void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (canLaunch && !moving)
            {
                launchPower = 0f;
                preparing = true;
                playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Scared, -1f);
            }
        }
        else if (preparing)
        {
            Launch();
        }
    }

    /// <summary>
    /// The power picks the lane, from the nearest (no power) to the farthest (full power), and the
    /// flight: launchPower * maxDistance above the start, at multiplierMovementSpeed hundred units
    /// a second plus a short lift-off.
    /// </summary>
    void Launch()
    {
        preparing = false;
        canLaunch = false;
        moving = true;
        qtyAttemps++;
        remainingAttemps--;
        labelRemainingAttemps.text = remainingAttemps.ToString();
        if (tutorialEnabled)
        {
            labelTutorial.DOFade(0f, 0.2f);
        }
        int lane = Mathf.Clamp((int)(launchPower * lanes.Length), 0, lanes.Length - 1);
        StartCoroutine(Fly(lane, launchPower * maxDistance));
    }

    IEnumerator Fly(int lane, float distance)
    {
        time = 0.3f + distance / (Mathf.Max(multiplierMovementSpeed, 0.1f) * 100f);
        float from = player.localPosition.y;
        float to = startPosition + distance;
        player.DOScale(Vector3.one, 0.15f);
        playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Walking, -1f);
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            player.SetLocalPositionY(from + (to - from) * movementCurve.Evaluate(t / time));
            yield return null;
        }
        player.SetLocalPositionY(to);
        Land(lane);
    }

    /// <summary>
    /// A flag stays where the character landed for the rest of the run. The character waits there
    /// a second (the coins fly from it) before the next launch or the end of the run.
    /// </summary>
    void Land(int lane)
    {
        playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Normal, -1f);
        Transform flagTemp = flag.Spawn(flagsParent);
        flagTemp.position = player.position;
        flagTemp.gameObject.SetActive(true);
        StartCoroutine(AnimateScore(score, scores[lane]));
        score += scores[lane];
        StartCoroutine(AnimateEarnCoins(coinsValues[lane]));
        if (remainingAttemps > 0)
        {
            Invoke("NextLaunch", 1f);
        }
        else
        {
            Invoke("DelayEndGame", 1f);
        }
    }

    void NextLaunch()
    {
        ResetPlayer();
        if (tutorialEnabled)
        {
            ShowTutorial();
        }
        else
        {
            canLaunch = true;
        }
    }

    void ResetPlayer()
    {
        DOTween.Kill(player);
        preparing = false;
        moving = false;
        launchPower = 0f;
        player.SetLocalPositionY(startPosition);
        player.localScale = Vector3.one;
        if (playerSkin != null)
        {
            playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Normal, -1f);
        }
    }

    /// <summary>
    /// One hint before each of the first two launches (how to launch, where to land); after they
    /// have landed the tutorial counts as seen and never shows again.
    /// </summary>
    void ShowTutorial()
    {
        tutorialStep = qtyAttemps;
        if (tutorialStep < 2)
        {
            labelTutorial.text = Localization.Get(tutorialStep == 0 ? "Tuto1-Minigame1" : "Tuto2-Minigame1");
            labelTutorial.DOFade(1f, 0.2f);
        }
        else
        {
            tutorialEnabled = false;
            ES2.Save(true, "PlayedMinigame" + id);
        }
        canLaunch = true;
    }

    /// <summary>
    /// The run is over after the last landing: the continue offer once per run, else the complete
    /// screen.
    /// </summary>
    void DelayEndGame()
    {
        SaveHighscore();
        ScreenManager.Instance.screenMinigameComplete.Set(earnedCoins, score, bestScore);
        if (!usedContinue)
        {
            ScreenManager.Instance.screenMinigameContinue.Set(score, bestScore);
            ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenMinigameContinue);
        }
        else
        {
            ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenMinigameComplete);
        }
    }
}
