/*
 * Turns finished swipe gestures into move directions for GameManager. It listens only while
 * enabled, which GameManager.Playing toggles. At most one move is sent per mouse press, and swipes
 * starting in excluded screen regions are ignored.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private static InputManager instance;

    public static InputManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<InputManager>();

            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        // The thresholds are fractions of the screen size, computed once here.
        xMinSwipe = xMinSwipePercent * Screen.width;
        yMinSwipe = yMinSwipePercent * Screen.height;
        yMaxSwipe = yMaxSwipePercent * Screen.height;

    }

    void OnEnable()
    {
        IT_Gesture.onSwipeEndE += OnSwipe;
    }
    void OnDisable()
    {
        IT_Gesture.onSwipeEndE -= OnSwipe;
    }

    float xMinSwipe;
    float yMinSwipe;
    float yMaxSwipe;
    float xMinSwipePercent = 0.35f;
    float yMinSwipePercent = 0.125f;
    float yMaxSwipePercent = 0.88f;

    void OnSwipe(SwipeInfo sw)
    {
        // Ignored when the start has y below yMinSwipe and x below xMinSwipe, or y above
        // yMaxSwipe.
        if (sw.startPoint.y < yMinSwipe && sw.startPoint.x < xMinSwipe || sw.startPoint.y > yMaxSwipe)
            return;

        if (canSwipe)
        {
            if (Vector3.Distance(sw.startPoint, sw.endPoint) >= 10f)
                GameManager.Instance.Move(Direction(sw.angle));
            
            canSwipe = false;
        }
    }

    /// <summary>
    /// Angles in the 20-degree gaps between sectors, such as 130, return empty, and Move ignores
    /// that.
    /// </summary>
    string Direction(float angle)
    {
        string dir = string.Empty;
        if (angle > 55f && angle < 125f)
        {
            dir = "up";
        }
        else if (angle > 145f && angle < 215f)
        {
            dir = "left";
        }
        else if (angle > 235f && angle < 305f)
        {
            dir = "down";
        }
        else if (angle > 325f || angle < 35f)
        {
            dir = "right";
        }

        return dir;

    }

    bool canSwipe = true;

    /// <summary>
    /// Each new press re-arms canSwipe.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            canSwipe = true;
        }
    }
}
