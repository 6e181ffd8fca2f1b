/*
 * Shows one of the player's saved stages in a list, titled from its one-based index through
 * "StageFormat" and labelled with its share code.
 */
using UnityEngine;

public class ButtonMyLevel : MonoBehaviour
{ 
    public UILabel labelStageName;
    public UILabel labelStageShareCode;
    public Stage stage;
    public int index;

    public void Set(int index, Stage stage)
    {
        this.index = index;
        this.stage = stage;

        labelStageName.text = string.Format(Localization.Get("StageFormat"), index + 1);
        labelStageShareCode.text = stage.shareCode;
    }

}
