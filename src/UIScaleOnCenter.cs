/*
 * Scales and lifts the children of an NGUI grid by how near each one is to the centre of the
 * surrounding scroll view. Only children near enough stay active, and a pop plays when another
 * child reaches full size. Start finds the scroll view and grid, works out the reach from the cell
 * size and caches the children. Update then recomputes each cached child every frame.
 */
using System.Linq;
using UnityEngine;

public class UIScaleOnCenter : MonoBehaviour
{
    public float scaleIncreaseBy = 1f;
    /// <summary>
    /// Number of cells from the centre over which the effect fades out. With cellWidth 200 and a
    /// value of 2, the reach is 400 units.
    /// </summary>
    public int childsInvolved = 2;
    public float modifierVal = 1f;

    float maxOffset;
    Vector3 startingScale;

    Transform[] items;
    GameObject[] itemsGO;
    bool scrollViewIsHorizontal;
    UIScrollView mDrag;

    bool changed;
    int centeredIndex;
    public bool canPlaySound;

    void Start ()
    {
        // Without a UIScrollView on a parent, or a UIGrid on this object, the component logs a
        // warning and destroys itself.
        if ( mDrag == null )
        {
            mDrag = NGUITools.FindInParents<UIScrollView> ( gameObject );
            if ( mDrag == null )
            {
                Debug.LogWarning ( GetType () + " requires " + typeof ( UIScrollView ) +
                  " on a parent object in order to work", this );
                Destroy ( this );
                return;
            }
        }

        // stay away from widgets here - widgets update on LateUpdate,
        // and we want/need to be updated on Update() so we position objects before widgets
        // get positioned.

        UIGrid grid = GetComponent<UIGrid> ();
        if ( grid == null )
        {
            Debug.LogWarning ( GetType () + " requires " + typeof ( UIGrid ) +
              " object in order to work", this );
            Destroy ( this );
            return;
        }
        if ( grid.arrangement == UIGrid.Arrangement.Horizontal )
        {
            maxOffset = grid.cellWidth * childsInvolved;
            scrollViewIsHorizontal = true;
        }
        else
        {
            scrollViewIsHorizontal = false;
            maxOffset = grid.cellHeight * childsInvolved;
        }

        Transform myTransform = transform;
        int itemCount = myTransform.childCount;
        items = new Transform[itemCount];
        itemsGO = new GameObject[itemCount];
        startingScale = new Vector3 ( 1.25f, 1.25f, 1.25f );
        for ( int i = 0; i < itemCount; i++ )
        {
            Transform child = myTransform.GetChild ( i );
            items [ i ] = child;
            itemsGO [ i ] = child.gameObject;
        }
    }

    void Update ()
    {
        if ( mDrag.panel == null )
        {
            return;
        }

        Transform dragTransform = mDrag.panel.cachedTransform;

        Vector3 dragLocalPosition = dragTransform.localPosition;

        for ( int i = 0; i < items.Length; i++ )
        {
            float distanceFromCenter;

            // Distance from centre along the grid's own axis.
            if ( scrollViewIsHorizontal )
            {
                // The panel's local position and the child's local position are added, and the
                // absolute value of the sum is used as the child's distance from the centre along
                // the grid axis.
                distanceFromCenter = Mathf.Abs ( dragLocalPosition.x + items [ i ].localPosition.x );
            }
            else
            {
                distanceFromCenter = Mathf.Abs ( dragLocalPosition.y + items [ i ].localPosition.y );
            }

            // This is 1 at the centre, falls linearly to 0 at maxOffset, and goes negative beyond
            // that. With maxOffset 400, a child 100 units off gets 0.75.
            float percentageOffset = 1 - ( distanceFromCenter / maxOffset );

            // Children at or below modifierVal are deactivated, not just shrunk. The cached arrays
            // still hold them, so they come back when they move near the centre again.
            if ( percentageOffset > modifierVal )
            {
                if ( !itemsGO [ i ].activeSelf )
                {
                    itemsGO [ i ].SetActive ( true );
                }
            }
            else
            {
                if ( itemsGO [ i ].activeSelf )
                {
                    itemsGO [ i ].SetActive ( false );
                }
            }

            if ( itemsGO [ i ].activeSelf )
            {
                if ( percentageOffset > 0f )
                {
                    // With scaleIncreaseBy 1 and an offset of 0.75, the scale is 1.25 + 0.75 = 2.0
                    // and the child is lifted 30 * 0.75 = 22.5 units.
                    float newScaleVal = startingScale.x + ( scaleIncreaseBy * percentageOffset );
                    items [ i ].localScale = new Vector3 ( newScaleVal, newScaleVal, newScaleVal );

                    items [ i ].SetLocalPositionY ( 30 * percentageOffset );

                    // At scale 2 or more, a child other than centeredIndex plays the pop only when
                    // changed is already set; it then becomes centeredIndex and clears changed.
                    // Any other pass just sets changed, so the sound comes on a later qualifying
                    // frame.
                    if ( canPlaySound && newScaleVal >= 2 )
                    {
                        if ( centeredIndex != i && changed )
                        {
                            SoundManager.PlaySFX ( "Pop" );
                            changed = false;
                            centeredIndex = i;
                        }
                        else
                        {
                            changed = true;
                        }
                    }
                }
                else
                {
                    items [ i ].localScale = startingScale;

                    items [ i ].SetLocalPositionY ( 0 );
                }
            }
        }
    }

    void EnablePlaySound ()
    {
        canPlaySound = true;
    }
}
