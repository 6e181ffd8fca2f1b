/*
 * Fills one chapter button from localized text, StoreManager prices and SaveManager progress. A
 * locked chapter shows the price panel and an unlocked one shows the completed-stages panel.
 * SetChapter counts the chapter's completed stages and also writes that count back into
 * SaveManager. UpdateCompletedStages recounts for the label alone, and UnlockChapter switches
 * panels and shows zero progress.
 */
using UnityEngine;

public class ButtonChapter : MonoBehaviour
{
	public int chapterIndex;
	public UILabel labelChapterNumber;
	public UILabel labelChapterName;
	public UILabel labelPrice;
	public UILabel labelStages;
	public GameObject priceInfo;
	public GameObject stagesInfo;
	public UISprite spriteButton;
	public UISprite spriteRibbon;
    public Color colorHeight;
    public Color colorHeightDark;
    public UIWidget buttonContent;
    public UISprite shadow;

    public void SetChapter()
	{
		labelPrice.text = StoreManager.chapterPrices[chapterIndex].ToString();
		// Localization keys are one-based, so chapterIndex 2 looks up "Chapter3Name", and the
		// number label shows 3.
		labelChapterName.text = Localization.Get("Chapter" + (chapterIndex + 1) + "Name");
        labelChapterNumber.text = string.Format(Localization.Get("ChapterFormat"), chapterIndex + 1);

        if (SaveManager.chaptersUnlocked[chapterIndex])
		{
			priceInfo.SetActive (false);
			stagesInfo.SetActive (true);
		
			int completedCount = 0;
			// Loops over qtyStageInChapters for this chapter, so chapterStagesList must hold at
			// least that many entries for it.
			for (int i = 0; i < SaveManager.Instance.qtyStageInChapters[chapterIndex]; i++) {
				if ( SaveManager.Instance.chapterStagesList[chapterIndex][i].stage.Completed) completedCount++;
			}
            SaveManager.Instance.chaptersQtyStagesCompleted[chapterIndex] = completedCount;
			// Adds to the shared total instead of assigning it, so every call raises it by this
			// chapter's count; nothing in this class resets it.
			SaveManager.Instance.qtyChapterStagesCompleted+= completedCount;
			// With 3 of 10 stages completed, the label reads "3/10".
			labelStages.text = completedCount + "/" + SaveManager.Instance.qtyStageInChapters[chapterIndex];
        }
		else
		{
			priceInfo.SetActive (true);
			stagesInfo.SetActive (false);	
		}
    }

    /// <summary>
    /// Rewrites only the two text labels and leaves the panels and the counts untouched.
    /// </summary>
    public void SetChapterNameAndTitle()
    {
        labelChapterName.text = Localization.Get("Chapter" + (chapterIndex + 1) + "Name");
        labelChapterNumber.text = string.Format(Localization.Get("ChapterFormat"), chapterIndex + 1);
    }

	public void UnlockChapter()
	{
		priceInfo.SetActive (false);
		stagesInfo.SetActive (true);
		// Shows zero progress without counting, for example "0/10" for a ten-stage chapter.
		labelStages.text = "0/" + SaveManager.Instance.qtyStageInChapters [chapterIndex];
	}


	/// <summary>
	/// Recounts for the label only and leaves SaveManager's stored counts alone; for a locked
	/// chapter it does nothing.
	/// </summary>
	public void UpdateCompletedStages()
	{
		if (SaveManager.chaptersUnlocked[chapterIndex])
		{
			int completedCount = 0;
			for (int i = 0; i < SaveManager.Instance.qtyStageInChapters[chapterIndex]; i++) {
				if ( SaveManager.Instance.chapterStagesList[chapterIndex][i].stage.Completed) completedCount++;
			}
			labelStages.text = completedCount + "/" + SaveManager.Instance.qtyStageInChapters[chapterIndex];
		}
	}
}
