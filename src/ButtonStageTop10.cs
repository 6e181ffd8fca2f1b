/*
 * One row in a ranked stage list. Set shows the one-based rank as "#n", the share code and the
 * like and dislike counts, then picks a marker. An unplayed stage shows the "new" object and hides
 * the crown background. A played, completed stage shows the crown, and a played, uncompleted one
 * shows only the background. The other methods refresh single parts of the row after the stage
 * changes.
 */
using ES2Types;
using UnityEngine;

public class ButtonStageTop10 : MonoBehaviour
{
    public UILabel labelStageName;
    public UILabel labelStageShareCode;
    public UILabel labelLikes;
    public UILabel labelDislikes;
    public Stage stage;
    public int index;
    public GameObject newObject;
    public GameObject crown;
    public GameObject backgroundCrow;

    public void Set(int index, Stage stage)
    {
        this.index = index;
        this.stage = stage;

        labelStageName.text = string.Format("#{0}", index + 1);
        labelStageShareCode.text = stage.shareCode;
        labelLikes.text = stage.likes.ToString();
        labelDislikes.text = stage.dislikes.ToString();

        // Resets to the played-but-uncompleted look first, so a row that is set again keeps no
        // markers from its earlier stage.
        newObject.SetActive(false);
        backgroundCrow.SetActive(true);
        crown.SetActive(false);

        if (!stage.Played)
        {
            backgroundCrow.SetActive(false);
            newObject.SetActive(true);
        }
        else
        {
            if (stage.Completed)
            {
                crown.SetActive(true);
            }
        }
    }

    public void SetCompleted()
    {
        crown.SetActive(true);
    }

    public void UpdateLikes()
    {
        labelLikes.text = stage.likes.ToString();
    }

    public void UpdateDislikes()
    {
        labelDislikes.text = stage.dislikes.ToString();
    }
}
