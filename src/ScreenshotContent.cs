/*
 * Builds a still picture of a stage for sharing. It chooses between a share-code label and a
 * chapter-stage label, returns the pooled stage pieces, then lays the stage grid out cell by cell
 * from pooled prefabs under stageParentPosition. Cells are 137 units apart and centred on the
 * origin, and stageParent is scaled so the grid fits. SetFloor places a themed floor tile plus the
 * piece its code names, and SetPlayer adds a player wearing the current skin. Inverted players get
 * question marks, which DisableQuestionMarks can hide later.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenshotContent : MonoBehaviour
{
    public UILabel labelCode;
    public UILabel labelStage;
    public GameObject code;
    public Transform stageParent;
    public Transform stageParentPosition;

    /// <summary>
    /// Distance between neighbouring cell centres, in unscaled local units; fitting to the screen
    /// comes from the scale on stageParent.
    /// </summary>
    int spriteSizeWithSpace = 137;
    int startPositionY;
    float parentSize;
    /// <summary>
    /// Question-mark objects turned on for inverted players during the last LoadScreenshotStage.
    /// </summary>
    public List<GameObject> questionMarkPlayers;

    public void LoadScreenshotStage ( Stage stage, GeneralSharing.ShareType shareType )
    {
        StageManager.Instance.ChangeBackgroundTheme ();

        // Code sharing always shows the code. Any other share type shows chapter-stage numbers for
        // normal stages and falls back to the code otherwise.
        if ( shareType == GeneralSharing.ShareType.Code )
        {
            //show label with code
            labelCode.text = stage.shareCode;
            labelStage.enabled = false;
            code.SetActive ( true );
        }
        else
        {
            // The label adds one to both zero-based indexes, so chapter index 0 with stage 4 reads
            // 1-5.
            if ( GameManager.Instance.currentStageType == GameManager.StageType.Normal )
            {
                //show label with stage number
                labelStage.text = ( ScreenManager.Instance.screenChapterSelect.currentButton.chapterIndex + 1 ).ToString () + "-" + ( ScreenManager.Instance.screenStageSelect.currentStage + 1 );
                labelStage.enabled = true;
                code.SetActive ( false );
            }
            else
            {
                //show label with code
                labelCode.text = stage.shareCode;
                labelStage.enabled = false;
                code.SetActive ( true );
            }
        }

        // A fresh list, so DisableQuestionMarks only touches marks from this drawing.
        questionMarkPlayers = new List<GameObject> ();

        // Returns every piece from these pools before new ones are spawned, so tiles from an
        // earlier drawing do not stay in the picture.
        PrefabManager.Instance.player.RecycleAll ();
        PrefabManager.Instance.playerInverted.RecycleAll ();
        PrefabManager.Instance.floor.RecycleAll ();
        PrefabManager.Instance.steppedFloor.RecycleAll ();
        PrefabManager.Instance.block.RecycleAll ();
        PrefabManager.Instance.portal.RecycleAll ();
        PrefabManager.Instance.dirDown.RecycleAll ();
        PrefabManager.Instance.dirLeft.RecycleAll ();
        PrefabManager.Instance.dirUp.RecycleAll ();
        PrefabManager.Instance.dirRight.RecycleAll ();
        PrefabManager.Instance.axisBarrier.RecycleAll ();
        PrefabManager.Instance.magnet.RecycleAll ();

        // Dimension 0 of stageFloorsInfo is rows, drawn top to bottom along Y; dimension 1 is
        // columns, drawn left to right along X.
        Vector2 position = new Vector2 ();
        int startPositionX = 0;

        //determine starting X offset where the stage will be drawn
        if ( stage.stageFloorsInfo.GetLength ( 1 ) % 2 == 0 )
        {
            // For an even column count the first centre sits half a cell plus whole cells left of
            // 0. With 4 columns, -(137/2) - 137*(2-1) = -68 - 137 = -205, so columns land at -205,
            // -68, 69 and 206; integer division moves them one unit off centre.
            position.x = -( spriteSizeWithSpace / 2 ) - ( spriteSizeWithSpace * ( ( stage.stageFloorsInfo.GetLength ( 1 ) / 2 ) - 1 ) );
            startPositionX = ( int ) position.x;
        }
        else
        {
            // For an odd column count the middle column sits at 0. With 5 columns the first is at
            // -137*2 = -274.
            position.x = -( spriteSizeWithSpace * ( stage.stageFloorsInfo.GetLength ( 1 ) / 2 ) );
            startPositionX = ( int ) position.x;
        }
        //deteminte starting Y offset where the stage will be drawn
        if ( stage.stageFloorsInfo.GetLength ( 0 ) % 2 == 0 )
        {
            // Rows mirror the columns but start above 0 and step down: 4 rows start at 68 + 137 =
            // 205, and 3 rows start at 137.
            position.y = ( spriteSizeWithSpace / 2 ) + ( spriteSizeWithSpace * ( ( stage.stageFloorsInfo.GetLength ( 0 ) / 2 ) - 1 ) );
            startPositionY = ( int ) position.y;
        }
        else
        {
            position.y = spriteSizeWithSpace * ( stage.stageFloorsInfo.GetLength ( 0 ) / 2 );
            startPositionY = ( int ) position.y;
        }

        //up and down scaling
        if ( stage.stageFloorsInfo.GetLength ( 1 ) >= stage.stageFloorsInfo.GetLength ( 0 ) ) //if the stage length is larger or equal to the stage height
        {
            //grab the length total
            parentSize = ( 2.6f ) / ( stage.stageFloorsInfo.GetLength ( 1 ) );

            //aspect correction
            parentSize *= ( 1.77777f ) / ScreenManager.Instance.screenAspect;

            //smaller perspective correction
            parentSize *= 0.9f;
        }
        else
        {
            //grab the height total
            parentSize = ( 3f ) / ( stage.stageFloorsInfo.GetLength ( 0 ) );
        }
        //set the size
        stageParent.localScale = new Vector3 ( parentSize, parentSize, parentSize );

        // The scale set above is 2.6 / columns, times 1.77777 / screenAspect and 0.9, when the
        // grid is at least as wide as it is tall; otherwise it is 3 / rows. For example, 5 columns
        // on a 1.77777 screen give 0.52 * 1 * 0.9 = 0.468, and 6 rows by 4 columns give 0.5.
        position.y = startPositionY;
        // Row by row: x moves one cell per column, then goes back to startPositionX while y drops
        // one cell for the next row.
        for ( int i = 0; i < stage.stageFloorsInfo.GetLength ( 0 ); i++ )
        {
            for ( int j = 0; j < stage.stageFloorsInfo.GetLength ( 1 ); j++ )
            {
                //add sprite
                SetFloor ( stage.stageFloorsInfo [ i, j ].value, position );

                position.x += spriteSizeWithSpace;
            }

            position.x = startPositionX;
            position.y -= spriteSizeWithSpace;
        }

        gameObject.SetActive ( true );
    }

    void AddChildToStageParent ( Transform t, Vector2 pos )
    {
        // Scale is reset to one so a piece's size comes only from the parent's scale, whatever
        // scale it held in its pool.
        t.parent = stageParentPosition;
        t.localScale = Vector3.one;
        t.localPosition = pos;
        t.gameObject.SetActive ( true );
    }

    /// <summary>
    /// Every cell gets a floor tile, and the code string then adds one piece at the same position:
    /// PN and PI are players, B a block, DD, DL, DU and DR arrows, P a portal, BH and BV barriers,
    /// M a magnet. Any other code, including an empty one, leaves just the floor tile.
    /// </summary>
    public void SetFloor ( string strFloor, Vector2 pos, bool recycleCurrent = false )
    {
        Transform floorTile = PrefabManager.Instance.floor.Spawn ();
        // Each spawned piece has its ThemeSelector set from
        // StageManager.Instance.otherThemeActive, so the picture matches the active theme.
        if ( StageManager.Instance.otherThemeActive )
        {
            floorTile.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
        }
        else
        {
            floorTile.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
        }

        AddChildToStageParent ( floorTile, pos );

        switch ( strFloor )
        {
            case "PN":
                SetPlayer ( Player.Type.Normal, pos );
                break;
            case "PI":
                SetPlayer ( Player.Type.ReceivedControllerInverted, pos );
                break;
            case "B":
                Transform block = PrefabManager.Instance.block.Spawn ();
                if ( StageManager.Instance.otherThemeActive )
                {
                    block.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
                }
                else
                {
                    block.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
                }

                AddChildToStageParent ( block, pos );
                break;
            case "DD":
                Transform arrowDown = PrefabManager.Instance.dirDown.Spawn ();
                if ( StageManager.Instance.otherThemeActive )
                {
                    arrowDown.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
                }
                else
                {
                    arrowDown.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
                }

                AddChildToStageParent ( arrowDown, pos );
                break;
            case "DL":
                Transform arrowLeft = PrefabManager.Instance.dirLeft.Spawn ();
                if ( StageManager.Instance.otherThemeActive )
                {
                    arrowLeft.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
                }
                else
                {
                    arrowLeft.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
                }

                AddChildToStageParent ( arrowLeft, pos );
                break;
            case "DU":
                Transform arrowUp = PrefabManager.Instance.dirUp.Spawn ();
                if ( StageManager.Instance.otherThemeActive )
                {
                    arrowUp.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
                }
                else
                {
                    arrowUp.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
                }

                AddChildToStageParent ( arrowUp, pos );
                break;
            case "DR":
                Transform arrowRight = PrefabManager.Instance.dirRight.Spawn ();
                if ( StageManager.Instance.otherThemeActive )
                {
                    arrowRight.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
                }
                else
                {
                    arrowRight.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
                }

                AddChildToStageParent ( arrowRight, pos );
                break;
            case "P":
                Transform portal = PrefabManager.Instance.portal.Spawn ();
                if ( StageManager.Instance.otherThemeActive )
                {
                    portal.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
                }
                else
                {
                    portal.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
                }

                AddChildToStageParent ( portal, pos );
                break;
            case "BH":
                Transform barrierHorizontal = PrefabManager.Instance.axisBarrier.Spawn ();
                // Both barrier codes share one pool, so the angle is set every time. Otherwise a
                // recycled piece could keep the other code's 90-degree turn about Z.
                barrierHorizontal.localEulerAngles = Vector3.zero;
                if ( StageManager.Instance.otherThemeActive )
                {
                    barrierHorizontal.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
                }
                else
                {
                    barrierHorizontal.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
                }

                AddChildToStageParent ( barrierHorizontal, pos );
                break;
            case "BV":
                Transform barrierVertical = PrefabManager.Instance.axisBarrier.Spawn ();
                barrierVertical.localEulerAngles = new Vector3 ( 0f, 0, 90 );
                if ( StageManager.Instance.otherThemeActive )
                {
                    barrierVertical.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
                }
                else
                {
                    barrierVertical.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
                }

                AddChildToStageParent ( barrierVertical, pos );
                break;
            case "M":
                Transform magnet = PrefabManager.Instance.magnet.Spawn ();
                if ( StageManager.Instance.otherThemeActive )
                {
                    magnet.GetComponent<ThemeSelector> ().ApplyHalloweenTheme ();
                }
                else
                {
                    magnet.GetComponent<ThemeSelector> ().ApplyNormalTheme ();
                }

                AddChildToStageParent ( magnet, pos );
                break;
        }
    }

    /// <summary>
    /// The normal type spawns the normal player, any other value spawns the inverted player, which
    /// also gets a question mark for the picture.
    /// </summary>
    void SetPlayer ( int type, Vector2 pos )
    {
        Player player;

        if ( type == Player.Type.Normal )
        {
            player = ( PrefabManager.Instance.player.Spawn () ).GetComponent<Player> ();
        }
        else
        {
            // The inverted player's particles are sized from StageManager's own stageParent scale,
            // not from the scale of this screenshot's stageParent.
            player = ( PrefabManager.Instance.playerInverted.Spawn () ).GetComponent<Player> ();

            //fixes a screen size bug
            player.SetParticleSize ( StageManager.Instance.stageParent.localScale.x );

            //Add question marks for screenshots
            GameObject go = player.panel.FindChild ( "Sprites Question Mark" ).gameObject;
            go.SetActive ( true );
            questionMarkPlayers.Add ( go );
        }

        Transform t;
        //different skin
        if ( player.playerSkin != null )
        {
            // A pooled player may still carry a skin. It is kept only when its id matches
            // StageManager's current skin; otherwise it is recycled and the current skin is
            // spawned under player.panel.
            if ( player.playerSkin.id != StageManager.Instance.currentPlayerSkin.id )
            {
                player.playerSkin.transform.Recycle ();

                t = ( StageManager.Instance.currentPlayerSkin.transform.Spawn ( player.panel ) );
            }
            else
            {
                //same skind, just add
                t = player.playerSkin.cachedTransform;
            }
        }
        else
        {
            t = ( StageManager.Instance.currentPlayerSkin.transform.Spawn ( player.panel ) );
        }

        // Whichever skin was chosen is reset and activated, then stored, so the next reuse of this
        // player can compare ids.
        t.localScale = Vector3.one;
        t.gameObject.SetActive ( true );

        player.playerSkin = t.GetComponent<PlayerSkin> ();

        // The player goes under stageParentPosition after the floor tile of the same cell, at the
        // same position.
        AddChildToStageParent ( player.cachedTransform, pos );
    }

    public void DisableQuestionMarks ()
    {
        // This only hides the marks; the objects stay in the list until the next
        // LoadScreenshotStage replaces it.
        for ( int i = 0; i < questionMarkPlayers.Count; i++ )
        {
            questionMarkPlayers [ i ].SetActive ( false );
        }
    }
}
