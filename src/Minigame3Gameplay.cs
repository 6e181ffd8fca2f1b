using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public partial class Minigame3
{
    /// <summary>
    /// Strikes the nearest enemy coming from that side within playerAttackDistance of the centre;
    /// with none in reach the character only lunges. In the tutorial a strike lets time run again.
    /// </summary>
    void Move(string direction)
    {
        if (!playing || !canMove)
        {
            return;
        }
        List<Enemy> side;
        Vector3 lunge;
        switch (direction)
        {
            case "left":
                side = leftEnemies;
                lunge = new Vector3(-1f, 0f, 0f);
                break;
            case "right":
                side = rightEnemies;
                lunge = new Vector3(1f, 0f, 0f);
                break;
            case "up":
                side = topEnemies;
                lunge = new Vector3(0f, 1f, 0f);
                break;
            case "down":
                side = bottomEnemies;
                lunge = new Vector3(0f, -1f, 0f);
                break;
            default:
                return;
        }
        int nearest = -1;
        float nearestDistance = playerAttackDistance;
        for (int i = 0; i < side.Count; i++)
        {
            float distance = Vector3.Distance(side[i].enemyTransform.localPosition, Vector3.zero);
            if (distance <= nearestDistance)
            {
                nearest = i;
                nearestDistance = distance;
            }
        }
        if (nearest < 0)
        {
            if (Time.timeScale > 0f)
            {
                Lunge(lunge);
            }
            return;
        }
        if (tutorialEnabled)
        {
            CancelInvoke("SlowDelay");
            if (Time.timeScale == 0f)
            {
                Time.timeScale = 1f;
                labelTutorial.DOFade(0f, 0.2f);
                spriteBackgroundTutorial.DOFade(0f, 0.2f);
            }
        }
        Lunge(lunge);
        Strike(side, nearest);
    }

    void Strike(List<Enemy> side, int index)
    {
        Enemy target = side[index];
        side.RemoveAt(index);
        enemies.Remove(target);
        DOTween.Kill(target.enemyTransform);
        DOTween.Kill(spriteEnemyHit.cachedTransform);
        spriteEnemyHit.cachedTransform.position = target.enemyTransform.position;
        spriteEnemyHit.cachedTransform.SetScale(0.5f);
        spriteEnemyHit.alpha = 1f;
        spriteEnemyHit.cachedTransform.DOScale(1.2f, 0.25f);
        spriteEnemyHit.DOFade(0f, 0.25f);
        target.enemyTransform.Recycle();

        score++;
        ScreenManager.Instance.screenMinigame.labelScore.text = score.ToString();
        playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Walking);
        if (Random.Range(0, 100) < earnCoinsProbability)
        {
            EarnCoin(spriteCoins, player);
        }
        // Every strike brings the enemies in faster, down to 40% of the starting intervals.
        float factor = Mathf.Max(0.4f, 1f - score * 0.02f);
        enemySpawnInterval = startEnemySpawnInterval * factor;
        enemyMoveInterval = startEnemyMoveInterval * factor;
        enemyMoveTime = Mathf.Min(startEnemyMoveTime * factor, enemyMoveInterval);

        if (tutorialEnabled && ++tutorialStep >= 4)
        {
            EndTutorial();
        }
    }

    /// <summary>
    /// curvePlayerMove gives the lunge over playerMoveTime: out to playerMoveDistance and back.
    /// </summary>
    void Lunge(Vector3 direction)
    {
        DOTween.Kill("PlayerMove");
        float progress = 0f;
        DOTween.To(() => progress, x =>
        {
            progress = x;
            player.localPosition = direction * (playerMoveDistance * curvePlayerMove.Evaluate(x));
        }, 1f, playerMoveTime).SetEase(Ease.Linear).SetId("PlayerMove").OnComplete(() => player.localPosition = Vector3.zero);
    }

    /// <summary>
    /// Every enemy steps enemyMoveDistance towards the centre; the one whose step ends on the
    /// character ends the run.
    /// </summary>
    void MoveEnemies()
    {
        if (!playing)
        {
            return;
        }
        moveCount++;
        for (int i = 0; i < enemies.Count; i++)
        {
            Transform enemyTransform = enemies[i].enemyTransform;
            DOTween.Kill(enemyTransform, true);
            Vector3 target = enemyTransform.localPosition + enemies[i].direction * enemyMoveDistance;
            enemyTransform.DOLocalMove(target, enemyMoveTime);
            if (Vector3.Distance(target, Vector3.zero) <= enemyMoveDistance * 0.5f)
            {
                Caught();
                return;
            }
        }
        CheckEnemyPosition();
        Invoke("MoveEnemies", enemyMoveInterval);
    }

    /// <summary>
    /// playing stays true: DelayEndGame shows the continue or complete screen only while it is.
    /// </summary>
    void Caught()
    {
        canMove = false;
        CancelInvoke();
        StopAllCoroutines();
        playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Scared, -1f);
        Invoke("DelayEndGame", 1f);
    }

    void ClearEnemies()
    {
        if (enemies == null)
        {
            return;
        }
        for (int i = 0; i < enemies.Count; i++)
        {
            DOTween.Kill(enemies[i].enemyTransform);
            enemies[i].enemyTransform.Recycle();
        }
        enemies.Clear();
        leftEnemies.Clear();
        rightEnemies.Clear();
        topEnemies.Clear();
        bottomEnemies.Clear();
    }

    void Reset()
    {
        playing = false;
        score = 0;
        CancelInvoke();
        StopAllCoroutines();
        Time.timeScale = 1f;
        ClearEnemies();
        DOTween.Kill("PlayerMove");
        player.localPosition = Vector3.zero;
        if (playerSkin != null)
        {
            playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Normal, -1f);
        }
        tutorialStep = 0;
        maskTutorial.SetActive(false);
        labelTutorial.alpha = 0f;
        spriteBackgroundTutorial.alpha = 0f;
    }

    public override void Continue()
    {
        ClearEnemies();
        usedContinue = true;
        canMove = true;
        player.localPosition = Vector3.zero;
        playerSkin.ChangeFacialExpression(PlayerSkin.FaceExpression.Normal, -1f);
        Invoke("MoveEnemies", 1f);
        Invoke("StartSpawnRoutine", 1f);
    }

    /// <summary>
    /// Invoked by CheckEnemyPosition just before an enemy comes within reach: the hint shows, and
    /// SlowDelay stops time as the enemy's step ends, until a strike.
    /// </summary>
    void ShowTutorial()
    {
        if (!playing || enemies.Count == 0 || Vector3.Distance(enemies[0].enemyTransform.localPosition, player.localPosition) > playerAttackDistance)
        {
            return;
        }
        canMove = true;
        labelTutorial.text = Localization.Get("Tuto1-Minigame3");
        labelTutorial.DOFade(1f, 0.1f);
        spriteBackgroundTutorial.DOFade(1f, 0.1f);
        Invoke("SlowDelay", 0.1f);
    }

    /// <summary>
    /// After the four tutorial enemies (one from each side) the tutorial counts as seen and the
    /// normal spawning starts.
    /// </summary>
    void EndTutorial()
    {
        tutorialEnabled = false;
        ES2.Save(true, "PlayedMinigame" + id);
        maskTutorial.SetActive(false);
        labelTutorial.DOFade(0f, 0.2f);
        spriteBackgroundTutorial.DOFade(0f, 0.2f);
        playerAttackDistance = 80;
        StartSpawnRoutine();
    }
}
