using DG.Tweening;
using UnityEngine;

public partial class StageManager
{
    /// <summary>
    /// Opens a stage from a menu: the load overlay covers the switch, and the in-game screen opens
    /// unless it is already up (a level's Next from the level complete screen).
    /// </summary>
    public void PlayStage(Stage stage, GameManager.StageType stageType)
    {
        GameManager.Instance.currentStageType = stageType;
        bool openIngame = !ScreenManager.Instance.screenIngame.gameObject.activeSelf;
        ScreenManager.Instance.EnableGameScreenAndStartPlaying();
        SetLoadStageSpriteColor();
        ScreenManager.Instance.spriteLoadStage.DOFade(1f, 0.2f);
        StartCoroutine(LoadStageDelay(stage, openIngame));
        GameManager.Instance.Playing = true;
    }

    /// <summary>
    /// Grows every piece of the stage in from zero scale.
    /// </summary>
    public void AnimateStage()
    {
        for (int i = 0; i < stagePieces.Count; i++)
        {
            stagePieces[i].DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Shrinks the pieces away before a restart reloads the stage.
    /// </summary>
    public void AnimateHideStage()
    {
        for (int i = 0; i < stagePieces.Count; i++)
        {
            stagePieces[i].DOScale(Vector3.zero, 0.2f);
        }
    }
}
