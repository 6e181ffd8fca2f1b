/// <summary>
/// A stage in its chapter, numbered from one. The first stage of a chapter is always open; the
/// others open when SaveManager.UnlockStage saves "Ch&lt;chapter&gt;-Stg&lt;stage&gt;".
/// </summary>
public class ChapterStage
{
    public int chapter;
    public int stageNumber;
    public Stage stage;
    public bool unlocked;

    public ChapterStage(int chapter, int stageNumber, Stage stage)
    {
        this.chapter = chapter;
        this.stageNumber = stageNumber;
        this.stage = stage;
        string key = "Ch" + chapter + "-Stg" + stageNumber;
        unlocked = stageNumber == 1 || (ES2.Exists(key) && ES2.Load<bool>(key));
    }
}
