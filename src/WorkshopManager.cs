/*
 * Drives the workshop stage editor. The edited grid lives in floorsString as floor codes, with a
 * parallel counter grid in floorsMagnetArea. LoadWorkshopStage lays out one pooled
 * ButtonFloorWorkshop per cell, centred and scaled to fit, and each cell writes its code back and
 * raises qtyPlayers or qtyPortals. CanPutFloor and CanTest enforce the placement and test rules by
 * showing a popup and returning false. CreateStageString turns the grid into a "WxH/row,row"
 * string that SetStage parses into a Stage for StageManager to play-test, and GetShareCode builds
 * padded share codes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WorkshopManager : MonoBehaviour
{
    /// <summary>
    /// Gap between cells in local units; Start adds it to spriteSize, giving a cell pitch of 137.
    /// </summary>
    private int spaceBetween = 9;
    private int spriteSize = 128;
    /// <summary>
    /// Indexed [row, column], so GetLength(0) is the height and GetLength(1) is the width; null
    /// entries become "E" when the grid is laid out.
    /// </summary>
    [HideInInspector]public string[,] floorsString = new string[5,5];
    /// <summary>
    /// Counts, for each cell, how many magnet areas cover it; SetMagnetArea adds to it, and a value
    /// above 0 makes CanPutFloor refuse a magnet there.
    /// </summary>
    public int[,] floorsMagnetArea = new int[5, 5];
    public Transform stageParent;
    public Transform stageParentPosition;
    public Transform[] backgroundSides;
    public Transform buttonFloorWorkshop;
    public int qtyPlayers;
    public int qtyPortals;
    public string stringStage;
    public bool canSaveStage;
    /// <summary>
    /// Share codes are left-padded with zeros to at least this many characters.
    /// </summary>
    private int shareCodeMinimumSize = 5;
    public string solution = string.Empty;
    private static WorkshopManager instance;
    private int startPositionY;
    private int spriteSizeWithSpace;
    private Stage currentStage;

    public static int maxSize = 8;
    /// <summary>
    /// Awake sets the instance; if the property is read before Awake, it finds the component in the
    /// scene instead.
    /// </summary>
    public static WorkshopManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(WorkshopManager)) as WorkshopManager;
            }
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        buttonFloorWorkshop.CreatePool(32);
    }

    // Use this for initialization
    private void Start()
    {
        // LoadWorkshopStage relies on this pitch, so a layout run before Start would place every
        // cell at the same point.
        spriteSizeWithSpace = spriteSize + spaceBetween;
    }

    /// <summary>
    /// Gives an empty 5x5 grid whose null cells become "E" on the next LoadWorkshopStage; this
    /// method does not lay out the grid itself.
    /// </summary>
    public void ResetWorkshopStage()
    {
        floorsString = new string[5, 5];
        floorsMagnetArea = new int[5, 5];
    }

    /// <summary>
    /// Rebuilds the on-screen grid from floorsString: it resets the lists and counters, computes
    /// the top-left cell centre and a fitting scale, places the four border pieces, then spawns and
    /// fills one cell button per entry.
    /// </summary>
    public void LoadWorkshopStage()
    {
        ScreenManager.Instance.screenWorkshop.magnetFloors = new List<ButtonFloorWorkshop>();
        ScreenManager.Instance.screenWorkshop.playersFloors = new List<ButtonFloorWorkshop>();
        // Reset before the cells are rebuilt, because each SetFloor call below counts players and
        // portals again.
        qtyPlayers = 0;
        qtyPortals = 0;
        PrefabManager.Instance.RecyclePrefabs();

        Vector2 originalPosition = new Vector2();
        int originalPositionX;

        //X
        if (floorsString.GetLength(1) % 2 == 0)
        {
            // With pitch 137 and an even width of 4, x = -68 - 137 = -205 (137 / 2 is 68 in
            // integer division), so the columns sit at -205, -68, 69 and 206 around the centre.
            originalPosition.x = -(spriteSizeWithSpace / 2) - spriteSizeWithSpace * ((floorsString.GetLength(1) / 2) - 1);
            originalPositionX = (int)originalPosition.x;
        }
        else
        {
            // With an odd width of 5, x = -137 * 2 = -274, so the columns run from -274 to 274
            // with the middle one at 0.
            originalPosition.x = -(spriteSizeWithSpace) * (floorsString.GetLength(1) / 2);
            originalPositionX = (int)originalPosition.x;
        }

        //Y
        if (floorsString.GetLength(0) % 2 == 0)
        {
            // Mirrors the x case for rows counted downward; a height of 4 puts the top row at 68 +
            // 137 = 205.
            originalPosition.y = (spriteSizeWithSpace / 2) + spriteSizeWithSpace * ((floorsString.GetLength(0) / 2) - 1);
            startPositionY = (int)originalPosition.y;
        }
        else
        {
            originalPosition.y = (spriteSizeWithSpace) * (floorsString.GetLength(0) / 2);
            startPositionY = (int)originalPosition.y;
        }

        float scale;
        // A wide or square grid is fitted by its width with an aspect correction; for example,
        // width 5 at aspect 1.77777 gives 2.6 / 5 * 1 * 0.9 = 0.468. A taller grid uses 3 /
        // height, for example 0.5 for height 6.
        if (floorsString.GetLength(1) >= floorsString.GetLength(0))
        {
            scale = 2.6f / floorsString.GetLength(1);
            scale *= 1.77777f / ScreenManager.Instance.screenAspect;
            scale *= 0.9f;
        }
        else
        {
            scale = 3f / floorsString.GetLength(0);
        }

        stageParent.localScale = new Vector3(scale, scale, scale);

        originalPosition.y = startPositionY;
        // The edges lie half a sprite outside the outer cell centres; for width 5, left = -274 -
        // 64 = -338.
        int left = (int)(originalPosition.x - spriteSize/2);
        int top = (int)(originalPosition.y + spriteSize/2);

        // Side 0 is left, 1 top, 2 right and 3 bottom; for width 5, the right side lands at -338 +
        // 685 - 8 = 339.
        backgroundSides[0].SetLocalPositionX(left);
        backgroundSides[1].SetLocalPositionY(originalPosition.y + spriteSize / 2);
        backgroundSides[2].SetLocalPositionX(left + (spriteSizeWithSpace * floorsString.GetLength(1)) - 8);
        backgroundSides[3].SetLocalPositionY(top - (spriteSizeWithSpace * floorsString.GetLength(0)) + 8);

        // Fills rows top to bottom and columns left to right, stepping one pitch per cell; x is
        // reset and y lowered after each row.
        for (int y = 0; y < floorsString.GetLength(0); y++)
        {
            for (int x = 0; x < floorsString.GetLength(1); x++)
            {
                Transform buttonFloor = buttonFloorWorkshop.Spawn();
                AddChildToStageParent(buttonFloor, originalPosition);

                ButtonFloorWorkshop c_buttonFloor = buttonFloor.GetComponent<ButtonFloorWorkshop>();
                // The empty cell is stored back into floorsString as "E" before SetFloor reads it.
                if (string.IsNullOrEmpty(floorsString[y, x]))
                {
                    floorsString[y, x] = "E";
                }
                // SetIndexes comes after AddChildToStageParent, so the cell's rest position is its
                // final place.
                c_buttonFloor.SetIndexes(y, x);
                c_buttonFloor.SetFloor(floorsString[y, x]);

                // These lists give the workshop screen every magnet and player cell after a
                // rebuild.
                if (c_buttonFloor.floorString == "M")
                {
                    ScreenManager.Instance.screenWorkshop.magnetFloors.Add(c_buttonFloor);
                }
                if (c_buttonFloor.floorString == "PN" || c_buttonFloor.floorString == "PI")
                {
                    ScreenManager.Instance.screenWorkshop.playersFloors.Add(c_buttonFloor);
                }

                originalPosition.x += spriteSizeWithSpace;
            }

            originalPosition.x = originalPositionX;
            originalPosition.y -= spriteSizeWithSpace;
        }
        stageParent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Resizes the grid to height rows and width columns and rebuilds it, then recreates the magnet
    /// counters from zero by adding 1 for each magnet cell found during the rebuild.
    /// </summary>
    public void ResizeStage(int width, int height)
    {
        floorsString = floorsString.ResizeArray(height, width);
        floorsMagnetArea = new int[height, width];
        LoadWorkshopStage();
        foreach (ButtonFloorWorkshop magnet in ScreenManager.Instance.screenWorkshop.magnetFloors)
        {
            SetMagnetArea(magnet, 1);
        }
        ScreenManager.Instance.screenWorkshop.ResetMagnetAreas();
    }

    private void AddChildToStageParent(Transform t, Vector2 pos)
    {
        t.parent = stageParentPosition;
        t.localScale = Vector3.one;
        t.localPosition = pos;
        t.gameObject.SetActive(true);
    }

    /// <summary>
    /// Writes the width first in the header; for example, a 3-wide, 2-high grid becomes "3x2/E E
    /// B,PN E M", with cells joined by spaces and rows by commas. It clears the solution and then
    /// parses the result with SetStage.
    /// </summary>
    public void CreateStageString()
    {
        solution = string.Empty;
        StringBuilder tempStringStage = new StringBuilder();
        int x = floorsString.GetLength(1);
        int y = floorsString.GetLength(0);
        tempStringStage.Append(x + "x" + y + "/");
        for (int i = 0; i < floorsString.GetLength(0); i++)
        {
            for (int j = 0; j < floorsString.GetLength(1); j++)
            {
                tempStringStage.Append(floorsString[i, j]);
                if (j < floorsString.GetLength(1) - 1)
                {
                    tempStringStage.Append(" ");
                }
            }
            if (i < floorsString.GetLength(0) - 1)
            {
                tempStringStage.Append(",");
            }
        }

        stringStage = tempStringStage.ToString();
        SetStage();
    }

    /// <summary>
    /// Parses stringStage back into a grid, so no floor code may contain "/", "x", "," or a space.
    /// It builds a Stage with id -1, passes it to StageManager, and hides the editor grid.
    /// </summary>
    private void SetStage()
    {
        string[] parts = stringStage.Split('/');
        string[] size = parts[0].Split('x');
        int x = Int32.Parse(size[0]);
        int y = Int32.Parse(size[1]);
        string[] rows = parts[1].Split(',');

        StageFloorInfo[,] stageFloorInfo = new StageFloorInfo[y, x];

        for (int i = 0; i < y; i++)
        {
            //Line
            string[] cells = rows[i].Split(' ');
            for (int k = 0; k < x; k++)
            {
                stageFloorInfo[i, k] = new StageFloorInfo();
                //Column
                stageFloorInfo[i, k].value = cells[k];
            }
        }
        currentStage = new Stage(-1, x, y, stageFloorInfo, String.Empty);
        StageManager.Instance.LoadStage(currentStage, false,true);
        stageParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Adds val along the magnet's row and column, up to two cells on each side within the grid,
    /// and to the four diagonal neighbours. The magnet's own cell gets val twice, once from each
    /// loop. Adding a negative val undoes an earlier positive call.
    /// </summary>
    public void SetMagnetArea(ButtonFloorWorkshop buttonFloor, int val)
    {
        int qtyColumn = floorsString.GetLength(1);
        int qtyLines = floorsString.GetLength(0);

        // The start is max(0, column - 2) and the end is min(column + 3, width); for column 1 in a
        // 5-wide grid, that covers columns 0 to 3.
        for (int i = Mathf.Clamp(0, buttonFloor.indexHorizontal - 2, qtyColumn - 1); i < Mathf.Clamp(buttonFloor.indexHorizontal + 3, 0, qtyColumn); i++)
        {
            floorsMagnetArea[buttonFloor.indexVertical, i] += val;
        }

        for (int i = Mathf.Clamp(0, buttonFloor.indexVertical - 2, qtyLines - 1); i < Mathf.Clamp(buttonFloor.indexVertical + 3, 0, qtyLines); i++)
        {
            floorsMagnetArea[i, buttonFloor.indexHorizontal] += val;
        }

        if (buttonFloor.indexHorizontal > 0)
        {
            if (buttonFloor.indexVertical > 0)
            {
                floorsMagnetArea[buttonFloor.indexVertical - 1, buttonFloor.indexHorizontal - 1] += val;
            }
            if (buttonFloor.indexVertical + 1 < qtyLines)
            {
                floorsMagnetArea[buttonFloor.indexVertical + 1, buttonFloor.indexHorizontal - 1] += val;
            }
        }

        if (buttonFloor.indexHorizontal + 1 < qtyColumn)
        {
            if (buttonFloor.indexVertical > 0)
            {
                floorsMagnetArea[buttonFloor.indexVertical - 1, buttonFloor.indexHorizontal + 1] += val;
            }
            if (buttonFloor.indexVertical + 1 < qtyLines)
            {
                floorsMagnetArea[buttonFloor.indexVertical + 1, buttonFloor.indexHorizontal + 1] += val;
            }
        }

    }

    /// <summary>
    /// Replays the stage last parsed by SetStage, so CreateStageString must have run first or
    /// currentStage is still null.
    /// </summary>
    public void LoadCurrentStage()
    {
        solution = string.Empty;
        StageManager.Instance.LoadStage(currentStage,false,true);
    }

    public bool CanTest()
    {
        // A test needs at least one player; a single portal is refused, while zero or two portals
        // pass.
        if (qtyPlayers == 0)
        {
            PopupDalrimex.Instance.ShowPopupOk("PlayerRequirement");
            return false;
        }

        if (qtyPortals == 1)
        {
            PopupDalrimex.Instance.ShowPopupOk("PortalRequirement");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks whether floorString may go into buttonFloor's cell and shows the matching popup when
    /// it may not. There is a limit of two players (PN and PI together) and two portals, no magnet
    /// next to a player or in another magnet's area, and no player next to a magnet.
    /// </summary>
    public bool CanPutFloor(string floorString, ButtonFloorWorkshop buttonFloor)
    {
        if (floorString == "PN" || floorString == "PI")
        {
            // The checks use ==, so they rely on the counters never passing the limit.
            if (qtyPlayers == 2)
            {
                PopupDalrimex.Instance.ShowPopupOk("PlayerLimit");
                return false;
            }
        }

        if (floorString == "P")
        {
            if (qtyPortals == 2)
            {
                PopupDalrimex.Instance.ShowPopupOk("PortalLimit");
                return false;
            }
        }

        // Neighbours are tried left, right, up, down, and the first hit decides the popup; the
        // area test looks at the target cell itself but only runs inside a neighbour branch.
        if (floorString == "M")
        {
            int qtyColumn = floorsString.GetLength(1);
            int qtyLines = floorsString.GetLength(0);
            string blocoVizinho = string.Empty;
            bool hasMagnet = false;
            bool hasPlayer = false;

            if (buttonFloor.indexHorizontal > 0)
            {
                blocoVizinho = floorsString[buttonFloor.indexVertical, buttonFloor.indexHorizontal - 1];

                if (blocoVizinho == "PN" || blocoVizinho == "PI")
                {
                    hasPlayer = true;
                }
                else if (blocoVizinho == "M" || floorsMagnetArea[buttonFloor.indexVertical,buttonFloor.indexHorizontal] > 0)
                {
                    hasMagnet = true;
                }
            }

            if (!hasMagnet && !hasPlayer)
            {
                if (buttonFloor.indexHorizontal + 1 < qtyColumn)
                {
                    blocoVizinho = floorsString[buttonFloor.indexVertical, buttonFloor.indexHorizontal + 1];

                    if (blocoVizinho == "PN" || blocoVizinho == "PI")
                    {
                        hasPlayer = true;
                    }
                    else if (blocoVizinho == "M" || floorsMagnetArea[buttonFloor.indexVertical, buttonFloor.indexHorizontal] > 0)
                    {
                        hasMagnet = true;
                    }
                }
            }

            if (!hasMagnet && !hasPlayer)
            {
                if (buttonFloor.indexVertical > 0)
                {
                    blocoVizinho = floorsString[buttonFloor.indexVertical - 1, buttonFloor.indexHorizontal];

                    if (blocoVizinho == "PN" || blocoVizinho == "PI")
                    {
                        hasPlayer = true;
                    }
                    else if (blocoVizinho == "M" || floorsMagnetArea[buttonFloor.indexVertical, buttonFloor.indexHorizontal] > 0)
                    {
                        hasMagnet = true;
                    }
                }
            }

            if (!hasMagnet && !hasPlayer)
            {
                if (buttonFloor.indexVertical + 1 < qtyLines)
                {
                    blocoVizinho = floorsString[buttonFloor.indexVertical + 1, buttonFloor.indexHorizontal];

                    if (blocoVizinho == "PN" || blocoVizinho == "PI")
                    {
                        hasPlayer = true;
                    }
                    else if (blocoVizinho == "M" || floorsMagnetArea[buttonFloor.indexVertical, buttonFloor.indexHorizontal] > 0)
                    {
                        hasMagnet = true;
                    }
                }
            }

            if (hasPlayer)
            {
                PopupDalrimex.Instance.ShowPopupOk("MagnetNextPlayer");
                return false;
            }
            else if (hasMagnet)
            {
                PopupDalrimex.Instance.ShowPopupOk("MagnetNextMagnet");
                return false;
            }
        }

        // A player is refused when any orthogonal neighbour is a magnet; magnet areas are not
        // checked here.
        if (floorString == "PN" || floorString == "PI")
        {
            int qtyColumn = floorsString.GetLength(1);
            int qtyLines = floorsString.GetLength(0);
            bool hasMagnet = false;
            
 
            if (buttonFloor.indexHorizontal > 0)
            {
                if (floorsString[buttonFloor.indexVertical, buttonFloor.indexHorizontal - 1] == "M")
                {
                    hasMagnet = true; 
                }
            }

            if (!hasMagnet)
            {
                if (buttonFloor.indexHorizontal + 1 < qtyColumn)
                {
                    if (floorsString[buttonFloor.indexVertical, buttonFloor.indexHorizontal + 1] == "M")
                    {
                        hasMagnet = true;
                    }
                }
            }

            if (!hasMagnet)
            {
                if (buttonFloor.indexVertical > 0)
                {
                    if (floorsString[buttonFloor.indexVertical - 1, buttonFloor.indexHorizontal] == "M")
                    {
                        hasMagnet = true;
                    }
                }
            }

            if (!hasMagnet)
            {
                if (buttonFloor.indexVertical + 1 < qtyLines)
                {
                    if (floorsString[buttonFloor.indexVertical + 1, buttonFloor.indexHorizontal] == "M")
                    {
                        hasMagnet = true;
                    }
                }
            }

            if (hasMagnet)
            {
                PopupDalrimex.Instance.ShowPopupOk("PlayerNextMagnet");
                return false;
            }
        }

        return true;
    }

    public void AddSolutionToStage()
    {
        // Adds the solution as a third "/" section; SetStage reads only the first two.
        stringStage = stringStage + "/" + solution;
    }

    /// <summary>
    /// Stops play, marks the stage as savable and blocks pause, save and restart, then has Unity
    /// call "OpenPopupSaveStage" by name on the workshop screen one second later.
    /// </summary>
    public void CanSaveStage()
    {
        GameManager.Instance.Playing = false;
        canSaveStage = true;
        ScreenManager.Instance.screenWorkshop.canPauseSaveOrRestart = false;

        ScreenManager.Instance.screenWorkshop.Invoke("OpenPopupSaveStage", 1);
    }

    public string GetShareCode(int stageId)
    {
        string shareCode = Base36.Encode(stageId);
        StringBuilder sb = new StringBuilder();

        // Pads with zeros up to the minimum length; a code that is already 5 characters or longer
        // is returned unchanged.
        for (int i = 0; i < shareCodeMinimumSize - shareCode.Length; i++)
        {
            sb.Append("0");
        }

        sb.Append(shareCode);

        return sb.ToString();
    }

    /// <summary>
    /// Clears every cell while keeping the current size; floorsString is recreated first, so the
    /// magnet grid takes the same dimensions, and the reload turns every null cell into "E".
    /// </summary>
    public void ClearBoard()
    {
        ScreenManager.Instance.screenWorkshop.ClearBlockedAreas();
        floorsString = new string[floorsString.GetLength(0), floorsString.GetLength(1)];
        floorsMagnetArea = new int[floorsString.GetLength(0), floorsString.GetLength(1)];
        LoadWorkshopStage();
    }
}
