using System.Collections;
using DG.Tweening;
using UnityEngine;

public partial class Minigame2
{
    private const float groundY = -50f;

    private bool bouncing;

    private bool landed;

    private bool pressedInTime;

    private float jumpTimer;

    /// <summary>
    /// The first press leaves the trampoline. After that a press counts in the last quarter of a
    /// bounce (the next bounce starts on landing) or up to delayCheckDie after landing; any earlier
    /// press ends the run.
    /// </summary>
    void Jump()
    {
        if (!bouncing)
        {
            bouncing = true;
            labelTooEarly.alpha = 0f;
            if (tutorialEnabled)
            {
                labelTutorial.DOFade(0f, 0.2f);
            }
            StartCoroutine(Bounce(curveFirstJump));
        }
        else if (landed)
        {
            CancelInvoke("CheckDie");
            GoodJump();
        }
        else if (jumpTimer >= time * 0.75f)
        {
            pressedInTime = true;
            if (tutorialStep == 2)
            {
                EndTutorial();
            }
        }
        else if (!pressedInTime)
        {
            TooEarly();
        }
    }

    /// <summary>
    /// Each good bounce scores one, goes a little higher and a little faster.
    /// </summary>
    void GoodJump()
    {
        score++;
        ScreenManager.Instance.screenMinigame.labelScore.text = score.ToString();
        if (score == 10)
        {
            playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Walking, -1f);
        }
        time = Mathf.Max(0.4f, time - 0.01f);
        if (Random.Range(0, 100) < earnCoinsProbability)
        {
            EarnCoin(spriteCoins, player);
        }
        StartCoroutine(Bounce(curve));
    }

    /// <summary>
    /// One bounce: up and back down over time seconds, the curve giving the height (0 on the
    /// trampoline, 1 at the top).
    /// </summary>
    IEnumerator Bounce(AnimationCurve jumpCurve)
    {
        landed = false;
        pressedInTime = false;
        trampoline.DOScale(new Vector3(1.03f, 0.8f, 1f), 0.08f).OnComplete(() => trampoline.DOScale(new Vector3(0.97f, 0.93f, 1f), 0.12f));
        float height = Mathf.Min(150f + score * 10f, 300f);
        for (jumpTimer = 0f; jumpTimer < time; jumpTimer += Time.deltaTime)
        {
            SetHeight(height * jumpCurve.Evaluate(jumpTimer / time));
            if (tutorialEnabled && tutorialStep == 1 && canClick && jumpTimer >= time * 0.8f)
            {
                ShowTutorial();
            }
            yield return null;
        }
        SetHeight(0f);
        landed = true;
        if (!canClick)
        {
            bouncing = false;
        }
        else if (pressedInTime)
        {
            GoodJump();
        }
        else
        {
            Invoke("CheckDie", delayCheckDie);
        }
    }

    /// <summary>
    /// The shadow on the trampoline shrinks and fades as the character rises.
    /// </summary>
    void SetHeight(float height)
    {
        player.SetLocalPositionY(groundY + height);
        spriteShadow.alpha = Mathf.Clamp01(1f - height / 400f);
        spriteShadow.cachedTransform.SetScale(0.4f * Mathf.Clamp01(1f - height / 600f));
    }

    void TooEarly()
    {
        labelTooEarly.text = Localization.Get("TooEarly");
        labelTooEarly.DOFade(1f, 0.2f);
        EndRun();
    }

    /// <summary>
    /// No press by delayCheckDie after landing: the character falls flat.
    /// </summary>
    void CheckDie()
    {
        bouncing = false;
        trampoline.DOScale(new Vector3(1.05f, 0.85f, 1f), 0.1f);
        EndRun();
    }

    void EndRun()
    {
        canClick = false;
        playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Scared, -1f);
        player.DOScale(new Vector3(1.2f, 0.8f, 1f), 0.1f);
        Invoke("DelayEndGame", 1f);
    }

    /// <summary>
    /// The continue offer comes once per run and only above 10 bounces, as in the other
    /// minigames.
    /// </summary>
    void DelayEndGame()
    {
        labelTooEarly.DOFade(0f, 0.2f);
        SaveHighscore();
        ScreenManager.Instance.screenMinigameComplete.Set(earnedCoins, score, bestScore);
        if (!usedContinue && score > 10)
        {
            ScreenManager.Instance.screenMinigameContinue.Set(score, bestScore);
            ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenMinigameContinue);
        }
        else
        {
            ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenMinigameComplete);
        }
    }

    /// <summary>
    /// Leaving mid-run stops the bounce (Stop, then Close), so the next run starts on the trampoline.
    /// </summary>
    void OnDisable()
    {
        bouncing = false;
        landed = false;
    }

    /// <summary>
    /// First play only. Step 1 (from StartGame): tap to leave the trampoline. Step 2, near the end
    /// of that first bounce: time stops until the tap that bounces again.
    /// </summary>
    void ShowTutorial()
    {
        if (!bouncing)
        {
            tutorialStep = 1;
            labelTutorial.text = Localization.Get("Tuto1-Minigame2");
            labelTutorial.DOFade(1f, 0.2f);
            canClick = true;
        }
        else
        {
            tutorialStep = 2;
            labelTutorial.text = Localization.Get("Tuto2-Minigame2");
            labelTutorial.alpha = 1f;
            Time.timeScale = 0f;
        }
    }

    void EndTutorial()
    {
        tutorialStep = 0;
        tutorialEnabled = false;
        ES2.Save(true, "PlayedMinigame" + id);
        Time.timeScale = 1f;
        labelTutorial.DOFade(0f, 0.2f);
    }
}
