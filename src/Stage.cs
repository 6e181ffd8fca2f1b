using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stage grid indexed [row, column]. The played copy made by Load also holds the spawned
/// characters, portals, stepped floors and cell positions.
/// </summary>
public class Stage
{
    public int id;
    public int width;
    public int height;
    public StageFloorInfo[,] stageFloorsInfo;
    public string solution = string.Empty;
    public bool haveMagnet;
    public List<Player> players = new List<Player>();
    public Portal[,] portals;
    public Vector2[,] positions;
    public SteppedFloor[,] steppedFloors;
    /// <summary>
    /// Cells that count toward completion when entered: empty floors and barriers.
    /// </summary>
    public int qtyEmptyFloor;
    public string shareCode;
    public int likes;
    public int dislikes;
    public bool isInvalid;

    public Stage()
    {
    }

    public Stage(int id, int width, int height, StageFloorInfo[,] stageFloorsInfo, string solution)
    {
        this.id = id;
        this.width = width;
        this.height = height;
        this.stageFloorsInfo = stageFloorsInfo;
        this.solution = solution;
        foreach (StageFloorInfo floor in stageFloorsInfo)
        {
            if (floor.value == "M")
            {
                haveMagnet = true;
            }
        }
    }

    public void Load(int id, int width, int height, Stage original, string solution, bool haveMagnet)
    {
        this.id = id;
        this.width = width;
        this.height = height;
        this.solution = solution;
        this.haveMagnet = haveMagnet;
        stageFloorsInfo = new StageFloorInfo[height, width];
        portals = new Portal[height, width];
        positions = new Vector2[height, width];
        steppedFloors = new SteppedFloor[height, width];
        qtyEmptyFloor = 0;
        foreach (StageFloorInfo floor in original.stageFloorsInfo)
        {
            if (floor.value == "E" || floor.value == "BH" || floor.value == "BV")
            {
                qtyEmptyFloor++;
            }
        }
    }

    /// <summary>
    /// Digit 0 of the saved "Stg&lt;id&gt;" string (see SaveManager.SetCompleteStage).
    /// </summary>
    public bool Completed
    {
        get { return SavedDigit(0); }
    }

    /// <summary>
    /// Digit 2 of the saved "Stg&lt;id&gt;" string (see SaveManager.SetVotedStage).
    /// </summary>
    public bool Voted
    {
        get { return SavedDigit(2); }
    }

    /// <summary>
    /// Digit 3 of the saved "Stg&lt;id&gt;" string (see SaveManager.SetPlayedStage).
    /// </summary>
    public bool Played
    {
        get { return SavedDigit(3); }
    }

    bool SavedDigit(int index)
    {
        if (!ES2.Exists("Stg" + id))
        {
            return false;
        }
        string saved = ES2.Load<string>("Stg" + id);
        return saved.Length > index && saved[index] == '1';
    }

    public void SetShareCode()
    {
        shareCode = WorkshopManager.Instance.GetShareCode(id);
    }

    public void SetMyStageLikes(int likes, int dislikes)
    {
        this.likes = likes;
        this.dislikes = dislikes;
    }
}
