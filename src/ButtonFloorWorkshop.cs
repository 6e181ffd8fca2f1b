/*
 * Represents one cell of the workshop grid editor. WorkshopManager first places the cell and calls
 * SetIndexes, which records the grid position and the rest position. It then calls SetFloor with a
 * floor code. SetFloor raises WorkshopManager's player or portal counter, spawns the matching
 * pooled prefab as the cell's tracked child, and writes the code into WorkshopManager.floorsString
 * at the cell's indexes. Because SetFloor writes at the recorded indexes, SetIndexes has to come
 * before it, and OnPress gives the cell its press-down and release motion.
 */
using ES2Types;
using UnityEngine;

public class ButtonFloorWorkshop : MonoBehaviour
{
    public string floorString;
    public Transform currentFloorTransform;
    public int indexVertical;
    public int indexHorizontal;
    /// <summary>
    /// This transform parents the spawned pieces and is the one OnPress moves.
    /// </summary>
    public Transform cachedTransform;
    /// <summary>
    /// Rest position captured by SetIndexes; OnPress snaps back to it before each press-down tween,
    /// so the tween always starts from the same point.
    /// </summary>
    public Vector2 originalPosition;

    public void SetIndexes(int indexVertical, int indexHorizontal)
    {
        // Reads localPosition at call time, so the cell has to be positioned first;
        // WorkshopManager calls AddChildToStageParent before this.
        originalPosition = cachedTransform.localPosition;
        this.indexVertical = indexVertical;
        this.indexHorizontal = indexHorizontal;
    }

    /// <summary>
    /// The previous piece is recycled only when recycleCurrent is true; with the default false it
    /// stays under the cell while currentFloorTransform is pointed at the new piece.
    /// </summary>
    public void SetFloor(string strFloor, bool recycleCurrent = false)
    {
        if (recycleCurrent && currentFloorTransform != null)
        {
            currentFloorTransform.Recycle();
        }

        floorString = strFloor;

        // "P" counts as a portal, and both "PN" and "PI" count as players, so the two player kinds
        // share the single player limit that CanPutFloor checks.
        switch (floorString)
        {
            case "P":
                WorkshopManager.Instance.qtyPortals++;
                break;
            case "PN":
                WorkshopManager.Instance.qtyPlayers++;
                break;
            case "PI":
                WorkshopManager.Instance.qtyPlayers++;
                break;
        }

        // A code with no case here spawns nothing, but it is still written into floorsString
        // below.
        switch (strFloor)
        {
            case "E":
                Transform floor = PrefabManager.Instance.floor.Spawn();
                floor.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(floor);
                
                break;
            case "PN":
                SetPlayer(Player.Type.Normal);
                break;
            case "PI":
                SetPlayer(Player.Type.ReceivedControllerInverted);
                break;
            case "B":
                Transform block = PrefabManager.Instance.block.Spawn();
                block.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(block);
                break;
            case "DD":
                Transform dirDown = PrefabManager.Instance.dirDown.Spawn();
                dirDown.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(dirDown);
                break;
            case "DL":
                Transform dirLeft = PrefabManager.Instance.dirLeft.Spawn();
                dirLeft.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(dirLeft);
                break;
            case "DU":
                Transform dirUp = PrefabManager.Instance.dirUp.Spawn();
                dirUp.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(dirUp);
                break;
            case "DR":
                Transform dirRight = PrefabManager.Instance.dirRight.Spawn();
                dirRight.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(dirRight);
                break;
            case "P":
                Transform portal = PrefabManager.Instance.portal.Spawn();
                portal.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(portal);
                break;
            case "BH":
                Transform axisBarrierH = PrefabManager.Instance.axisBarrier.Spawn();
                // "BH" and "BV" share one barrier prefab; setting the rotation explicitly here
                // keeps the horizontal barrier from depending on the rotation the spawned instance
                // arrives with.
                axisBarrierH.localEulerAngles = new Vector3(0, 0, 0);
                axisBarrierH.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(axisBarrierH);
                break;
            case "BV":
                Transform axisBarrierV = PrefabManager.Instance.axisBarrier.Spawn();
                // The vertical barrier is the same prefab turned 90 degrees about z.
                axisBarrierV.localEulerAngles = new Vector3(0, 0, 90);
                axisBarrierV.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(axisBarrierV);
                break;
            case "M":
                Transform magnet = PrefabManager.Instance.magnet.Spawn();
                magnet.GetComponent<ThemeSelector>().ApplyNormalTheme();
                AddChild(magnet);
                break;
        }


        // Runs for every code after the switch, so the workshop grid always matches what this cell
        // was last set to.
        WorkshopManager.Instance.floorsString[indexVertical, indexHorizontal] = strFloor;
    }

    /// <summary>
    /// Parents the piece under the cell at unit scale and centred, and makes it the cell's tracked
    /// piece.
    /// </summary>
    private void AddChild(Transform t)
    {
        t.parent = cachedTransform;
        t.localScale = Vector3.one;
        t.localPosition = Vector2.zero;
        // Turning the object off and on again makes Unity run OnDisable and OnEnable even if the
        // spawned object was already active, so its components start fresh under the new parent.
        t.gameObject.SetActive(false);
        t.gameObject.SetActive(true);
        currentFloorTransform = t;
    }

    /// <summary>
    /// Spawns a player piece for the editor: either the normal prefab or the inverted one, which
    /// also gets its particle size scaled by stageParent's x scale.
    /// </summary>
    private void SetPlayer(int type)
    {
        Player player;

        if (type == Player.Type.Normal)
        {
            player = PrefabManager.Instance.player.Spawn().GetComponent<Player>();
        }
        else
        {
            player = PrefabManager.Instance.playerInverted.Spawn().GetComponent<Player>();
            player.SetParticleSize(WorkshopManager.Instance.stageParent.localScale.x);
        }

        player.collider.enabled = false;

        // A pooled player may still carry a skin from an earlier spawn; that skin is recycled
        // before the replacement is attached, so skins do not pile up under its panel.
        if (player.playerSkin != null)
        {
            player.playerSkin.transform.Recycle();
        }

        // Always uses the first entry of playerSkins, whichever skin is chosen elsewhere.
        Transform skinTransform = StageManager.Instance.playerSkins[0].cachedTransform.Spawn(player.panel);
        skinTransform.localScale = Vector3.one;
        skinTransform.gameObject.SetActive(true);
        player.playerSkin = skinTransform.GetComponent<PlayerSkin>();

        AddChild(player.cachedTransform);
    }

    /// <summary>
    /// NGUI sends OnPress(true) on press-down and OnPress(false) on release; each tween takes 0.1
    /// s, and the press first resets to originalPosition.
    /// </summary>
    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            cachedTransform.localPosition = originalPosition;
            TweenPosition.Begin(this.gameObject, 0.1f, cachedTransform.GetLocalPositionCustomY(-11));
        }
        else
        {
            TweenPosition.Begin(this.gameObject, 0.1f, cachedTransform.GetLocalPositionCustomY(11));
        }
    }
}
