using UnityEngine;

/// <summary>
/// Reads stages from their text form "id/WxH/row,row,.../solution", cells separated by spaces, and
/// loads the chapters' stages from Resources/stages.txt, one a line.
/// </summary>
public class FileReader : MonoBehaviour
{
    private static FileReader instance;
    public static FileReader Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<FileReader>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        TextAsset stagesFile = Resources.Load<TextAsset>("stages");
        foreach (string line in stagesFile.text.Split('\n'))
        {
            if (line.Trim() != string.Empty)
            {
                StageManager.Instance.stagesList.Add(GetStageByString(line.Trim()));
            }
        }
        SaveManager.Instance.SetChapterStages();
    }

    /// <summary>
    /// Test mode opens straight in game (ScreenManager.Start), so its first stage is loaded here,
    /// once StageManager.Start has set the cell size.
    /// </summary>
    void Start()
    {
        if (GameManager.Instance.testMode)
        {
            StageManager.Instance.LoadStage(StageManager.Instance.stagesList[0]);
        }
    }

    public Stage GetStageByString(string stringStage)
    {
        string[] parts = stringStage.Split('/');
        string[] size = parts[1].Split('x');
        int width = int.Parse(size[0]);
        int height = int.Parse(size[1]);
        string[] rows = parts[2].Split(',');

        StageFloorInfo[,] stageFloorsInfo = new StageFloorInfo[height, width];
        for (int i = 0; i < height; i++)
        {
            string[] cells = rows[i].Split(' ');
            for (int j = 0; j < width; j++)
            {
                stageFloorsInfo[i, j] = new StageFloorInfo();
                stageFloorsInfo[i, j].value = cells[j];
            }
        }

        return new Stage(int.Parse(parts[0]), width, height, stageFloorsInfo, parts.Length > 3 ? parts[3] : string.Empty);
    }
}
